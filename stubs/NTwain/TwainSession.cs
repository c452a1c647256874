// Stand-in for the NTwain library's TWAIN session, which no registry here serves, with one
// scanner (a device this machine lacks). The scanner's glass holds the picture named by the
// environment variable MIFP_SCANNER_GLASS; enabling the source scans it on a worker thread into
// the file set through SetupRawFileXfer, as an Almedex raw file written through VelmeBex's
// SaveRawClass, and raises NTwain's events through the session's SynchronizationContext.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using NTwain.Data;
using VelmeBex;

namespace NTwain
{
    public enum SourceEnableMode
    {
        NoUI,
        ShowUI,
        ShowUIOnly
    }

    public class TwainException : Exception
    {
        public TwainException(string message) : base(message) { }
    }

    public class DataTransferredEventArgs : EventArgs
    {
        public byte[] MemoryData { get; internal set; }
    }

    public class TransferReadyEventArgs : EventArgs
    {
        public bool CancelAll { get; set; }
        public TWImageInfo PendingImageInfo { get; internal set; }
    }

    public class TransferErrorEventArgs : EventArgs
    {
        public Exception Exception { get; internal set; }
    }

    public class Logger
    {
        public void Info(string message)
        {
            System.Diagnostics.Trace.WriteLine(message);
        }
    }

    public class PlatformInfo
    {
        private static readonly PlatformInfo current = new PlatformInfo();
        public static PlatformInfo Current { get { return current; } }
        public Logger Log { get; } = new Logger();
    }

    public class SetupRawFileXfer
    {
        internal TWSetupFileXfer Current { get; private set; }

        public ReturnCode CustomSet(TWSetupFileXfer setup)
        {
            if (setup == null || string.IsNullOrEmpty(setup.FileName))
            {
                return ReturnCode.Failure;
            }
            Current = setup;
            return ReturnCode.Success;
        }
    }

    public class DGControl
    {
        public SetupRawFileXfer SetupRawFileXfer { get; } = new SetupRawFileXfer();
    }

    public class DataSource
    {
        public const string GlassVariable = "MIFP_SCANNER_GLASS";
        private const int StripRows = 64;
        private const float DefaultResolution = 500;
        private readonly TwainSession session;

        internal DataSource(TwainSession session, string name)
        {
            this.session = session;
            Name = name;
        }

        public string Name { get; private set; }
        public DGControl DGControl { get; } = new DGControl();

        /// <summary>
        /// Opening only records this source and moves the session from state 3 to 4; no driver is
        /// loaded, as it would be for a real TWAIN source.
        /// </summary>
        public ReturnCode Open()
        {
            if (session.State != 3)
            {
                return ReturnCode.Failure;
            }
            session.CurrentSource = this;
            session.ChangeState(4);
            return ReturnCode.Success;
        }

        public ReturnCode Close()
        {
            if (session.State != 4)
            {
                return ReturnCode.Failure;
            }
            session.CurrentSource = null;
            session.ChangeState(3);
            return ReturnCode.Success;
        }

        /// <summary>
        /// The mode, modal flag and window handle are ignored, and no dialog ever appears; a real
        /// TWAIN source asked for its UI shows its own before it scans.
        /// </summary>
        public ReturnCode Enable(SourceEnableMode mode, bool modal, IntPtr windowHandle)
        {
            if (session.State != 4)
            {
                return ReturnCode.Failure;
            }
            session.ChangeState(5);
            TWSetupFileXfer target = DGControl.SetupRawFileXfer.Current;
            new Thread(() => Scan(target)) { IsBackground = true }.Start();
            return ReturnCode.Success;
        }

        private void Scan(TWSetupFileXfer target)
        {
            string glass = Environment.GetEnvironmentVariable(GlassVariable);
            Bitmap picture = null;
            try
            {
                if (target == null || string.IsNullOrEmpty(glass) || !System.IO.File.Exists(glass))
                {
                    throw new TwainException("No picture on the scanner's glass.");
                }
                picture = new Bitmap(glass);
            }
            catch (Exception ex)
            {
                session.Raise(() => session.OnTransferError(new TransferErrorEventArgs { Exception = ex }));
                Disable();
                return;
            }

            using (picture)
            {
                // A picture that carries no resolution is scanned at the scanner's 500 dpi.
                if (picture.HorizontalResolution < 1 || picture.VerticalResolution < 1)
                {
                    picture.SetResolution(DefaultResolution, DefaultResolution);
                }
                session.ChangeState(6);
                var ready = new TransferReadyEventArgs
                {
                    PendingImageInfo = new TWImageInfo
                    {
                        ImageWidth = picture.Width,
                        ImageLength = picture.Height,
                        XResolution = picture.HorizontalResolution,
                        YResolution = picture.VerticalResolution
                    }
                };
                session.Raise(() => session.OnTransferReady(ready));
                if (!ready.CancelAll)
                {
                    session.ChangeState(7);
                    try
                    {
                        WriteRaw(picture, target.FileName);
                    }
                    catch (Exception ex)
                    {
                        // A file that could not be written is a failed transfer.
                        session.Raise(() => session.OnTransferError(new TransferErrorEventArgs { Exception = ex }));
                    }
                }
            }
            Disable();
        }

        /// <summary>
        /// The stub disables itself after every scan or failure, stepping through states 5 and 4
        /// and raising SourceDisabled; under TWAIN the application disables the source after the
        /// source asks to be closed.
        /// </summary>
        private void Disable()
        {
            session.ChangeState(5);
            session.ChangeState(4);
            session.Raise(() => session.OnSourceDisabled());
        }

        private static bool IsGrey(Bitmap picture)
        {
            if (picture.PixelFormat != PixelFormat.Format8bppIndexed)
            {
                return false;
            }
            Color[] entries = picture.Palette.Entries;
            for (int i = 0; i < entries.Length; i++)
            {
                if (entries[i].R != entries[i].G || entries[i].G != entries[i].B)
                {
                    return false;
                }
            }
            return true;
        }

        private void WriteRaw(Bitmap picture, string fileName)
        {
            bool grey = IsGrey(picture);
            int bytesPerPixel = grey ? 1 : 3;
            var header = new SaveRawClass.SD_AlmedexRawImgHeader
            {
                dwHeaderSize = (uint)Marshal.SizeOf(typeof(SaveRawClass.SD_AlmedexRawImgHeader)),
                cVerMajor = 1,
                szCompany = new byte[64],
                wDepth = (ushort)(grey ? 8 : 24),
                wFormat = (ushort)(grey ? 0 : 1),
                dwRowBytes = (uint)(picture.Width * bytesPerPixel),
                dwWidth = (uint)picture.Width,
                dwHeight = (uint)picture.Height,
                XResolution = (uint)Math.Round(picture.HorizontalResolution),
                YResolution = (uint)Math.Round(picture.VerticalResolution),
                wCheckHeight = (ushort)Math.Min(SaveRawClass.CheckHeight, picture.Height),
                szICCProfileFilename = new byte[256],
                cReserved = new byte[256]
            };
            Encoding.ASCII.GetBytes("Torviza").CopyTo(header.szCompany, 0);

            using (Bitmap rgb = picture.Clone(new Rectangle(0, 0, picture.Width, picture.Height), PixelFormat.Format24bppRgb))
            using (var raw = new SaveRawClass())
            {
                raw.InitRaw(Name, fileName, header, 0);
                BitmapData data = rgb.LockBits(new Rectangle(0, 0, rgb.Width, rgb.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    byte[] line = new byte[data.Stride];
                    for (int top = 0; top < rgb.Height; top += StripRows)
                    {
                        int rows = Math.Min(StripRows, rgb.Height - top);
                        byte[] strip = new byte[rows * header.dwRowBytes];
                        for (int y = 0; y < rows; y++)
                        {
                            Marshal.Copy(IntPtr.Add(data.Scan0, (top + y) * data.Stride), line, 0, data.Stride);
                            for (int x = 0; x < rgb.Width; x++)
                            {
                                int dst = (int)(y * header.dwRowBytes) + x * bytesPerPixel;
                                if (grey)
                                {
                                    strip[dst] = line[x * 3];
                                }
                                else
                                {
                                    strip[dst] = line[x * 3 + 2];
                                    strip[dst + 1] = line[x * 3 + 1];
                                    strip[dst + 2] = line[x * 3];
                                }
                            }
                        }
                        raw.WriteRawImage(strip);
                        // DataTransferred fires once per 64-row strip, carrying that strip's
                        // bytes, whereas NTwain raises it once per transferred image.
                        session.Raise(() => session.OnDataTransferred(new DataTransferredEventArgs { MemoryData = strip }));
                    }
                }
                finally
                {
                    rgb.UnlockBits(data);
                }
                raw.EndRaw();
            }
        }
    }

    public class TwainSession : IEnumerable<DataSource>
    {
        /// <summary>The source the program looks for by name.</summary>
        public const string ScannerName = "Torviza MiFP Scanner";
        private readonly List<DataSource> sources = new List<DataSource>();
        private int state = 2;

        public TwainSession(TWIdentity appId)
        {
            AppId = appId;
            sources.Add(new DataSource(this, ScannerName));
        }

        public TWIdentity AppId { get; private set; }
        public SynchronizationContext SynchronizationContext { get; set; }
        public DataSource CurrentSource { get; internal set; }
        public int State { get { return state; } }

        public event EventHandler StateChanged;
        public event EventHandler<TransferErrorEventArgs> TransferError;
        public event EventHandler<DataTransferredEventArgs> DataTransferred;
        public event EventHandler SourceDisabled;
        public event EventHandler<TransferReadyEventArgs> TransferReady;

        /// <summary>
        /// Only the state changes, from 2 to 3; no TWAIN source manager is loaded.
        /// </summary>
        public ReturnCode Open()
        {
            if (state != 2)
            {
                return ReturnCode.Failure;
            }
            ChangeState(3);
            return ReturnCode.Success;
        }

        /// <summary>Closes the open source, then the source manager.</summary>
        public ReturnCode Close()
        {
            if (state == 4)
            {
                CurrentSource.Close();
            }
            if (state != 3)
            {
                return ReturnCode.Failure;
            }
            ChangeState(2);
            return ReturnCode.Success;
        }

        /// <summary>
        /// Lists the one built-in scanner once the session is open, and nothing before that,
        /// instead of asking a source manager for installed sources.
        /// </summary>
        public IEnumerator<DataSource> GetEnumerator()
        {
            return (state >= 3 ? sources : new List<DataSource>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void ChangeState(int newState)
        {
            state = newState;
            Raise(() => StateChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Runs an event on the session's context, waiting for it, as TWAIN events are raised.</summary>
        internal void Raise(Action raise)
        {
            SynchronizationContext context = SynchronizationContext;
            if (context == null || context == SynchronizationContext.Current)
            {
                raise();
            }
            else
            {
                context.Send(_ => raise(), null);
            }
        }

        internal void OnTransferError(TransferErrorEventArgs e) { TransferError?.Invoke(this, e); }
        internal void OnDataTransferred(DataTransferredEventArgs e) { DataTransferred?.Invoke(this, e); }
        internal void OnSourceDisabled() { SourceDisabled?.Invoke(this, EventArgs.Empty); }
        internal void OnTransferReady(TransferReadyEventArgs e) { TransferReady?.Invoke(this, e); }
    }
}
