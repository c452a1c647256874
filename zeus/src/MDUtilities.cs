using System;
using System.Configuration;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// The program's names and the helpers its forms share.
    /// </summary>
    public static class MDUtilities
    {
        /// <summary>The window title and message caption.</summary>
        public static readonly string twainAPName = "MiFP";
        public static readonly string APName = "MiFP";
        /// <summary>The name the installed TWAIN driver of the scanner has.</summary>
        public static readonly string twainDSName = "Torviza MiFP Scanner";
        /// <summary>Posted to the ReceiveMessage window to start the next scan pass.</summary>
        public const int MSG_FROM_MAIN_TO_RECEIVE = 0x0400 + 0x101;
        /// <summary>Bytes CheckHDDAvailableFreeSpace asks for.</summary>
        public static ulong fileSizeToCheck = 0;

        private static readonly string[] necessaryDlls = { "MIIDTGAPI", "APPIPLIB", "MIIGENIUS" };
        private static FileStream runningLock;

        public static void CheckDotNetFramework4ClientProfile()
        {
            if (Environment.Version.Major < 4)
            {
                MessageBox.Show(string.Format(MDLocalize.GetString("Msg_DotNetFrameworkRequired"), twainAPName), twainAPName);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Removes a user.config that cannot be read, so that the settings load with their defaults.
        /// </summary>
        public static void HandleUserConfigCorrupt()
        {
            try
            {
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException ex)
            {
                string fileName = ex.Filename ?? (ex.InnerException as ConfigurationErrorsException)?.Filename;
                Log.Write(string.Format("HandleUserConfigCorrupt : {0}", fileName));
                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                Properties.Settings.Default.Reload();
            }
        }

        /// <summary>
        /// True when another instance of the program runs: it holds the lock on the running file.
        /// </summary>
        public static bool CheckAppRunningStatus()
        {
            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torviza", "MiFP.running");
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            FileStream stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                stream.Lock(0, 1);
            }
            catch (IOException)
            {
                stream.Close();
                return true;
            }
            runningLock = stream;
            return false;
        }

        /// <summary>
        /// Tells and exits when a library the program needs is not beside it.
        /// </summary>
        public static void CheckNecessaryDlls()
        {
            string programDirectory = Path.GetDirectoryName(typeof(MDUtilities).Assembly.Location);
            foreach (string name in necessaryDlls)
            {
                if (!File.Exists(Path.Combine(programDirectory, name + ".dll"))
                    && !File.Exists(Path.Combine(programDirectory, "lib" + name + ".so")))
                {
                    Log.Write(string.Format("CheckNecessaryDlls : {0} missing", name));
                    MessageBox.Show(string.Format(MDLocalize.GetString("Msg_DllNotFound"), twainAPName, name), twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Moves the number of `digits` digits that ends the file name on by one, e.g.
        /// 2026-12-13000007.raw becomes 2026-12-13000008.raw. Returns the new number, or -1 when that
        /// name is taken too or the number has no room left.
        /// </summary>
        public static int AutoAddSuffixToFileName(ref string fileName, int digits)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            Match match = Regex.Match(name, "[0-9]{" + digits + "}$");
            if (!match.Success)
            {
                return -1;
            }
            int next = int.Parse(match.Value) + 1;
            string number = next.ToString("D" + digits);
            if (number.Length > digits)
            {
                return -1;
            }
            string candidate = Path.Combine(Path.GetDirectoryName(fileName), name.Substring(0, match.Index) + number + Path.GetExtension(fileName));
            if (File.Exists(candidate))
            {
                return -1;
            }
            fileName = candidate;
            return next;
        }

        /// <summary>
        /// The first free name of the form "name (n).ext" beside fileName.
        /// </summary>
        public static string AutoAddIndexToFileName(string fileName)
        {
            string dir = Path.GetDirectoryName(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            string ext = Path.GetExtension(fileName);
            string candidate = fileName;
            for (int i = 1; File.Exists(candidate); i++)
            {
                candidate = Path.Combine(dir, string.Format("{0} ({1}){2}", name, i, ext));
            }
            return candidate;
        }

        /// <summary>
        /// True when the disk that holds path has more than fileSizeToCheck bytes free.
        /// </summary>
        public static bool CheckHDDAvailableFreeSpace(string path)
        {
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
            return (ulong)drive.AvailableFreeSpace > fileSizeToCheck;
        }

        /// <summary>
        /// Opens a file or folder with the desktop's application for it. Mono's shell execute
        /// hands neither to the desktop's opener, so the opener is called by name there.
        /// </summary>
        public static void OpenWithShell(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                System.Diagnostics.Process.Start("xdg-open", "\"" + path + "\"");
            }
            else
            {
                System.Diagnostics.Process.Start(path);
            }
        }

        /// <summary>
        /// The image scaled to width x height.
        /// </summary>
        public static Bitmap imageResize(Image image, int width, int height, PixelFormat pixelFormat, InterpolationMode interpolation, SmoothingMode smoothing, PixelOffsetMode pixelOffset)
        {
            Bitmap result = new Bitmap(width, height, pixelFormat);
            result.SetResolution(image.HorizontalResolution, image.VerticalResolution);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = interpolation;
                g.SmoothingMode = smoothing;
                g.PixelOffsetMode = pixelOffset;
                g.DrawImage(image, 0, 0, width, height);
            }
            return result;
        }

        /// <summary>
        /// The palette with entry n set to grey level n, for 8bpp indexed bitmaps.
        /// </summary>
        public static ColorPalette SetGrayPalette(ColorPalette palette)
        {
            for (int i = 0; i < palette.Entries.Length; i++)
            {
                palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            return palette;
        }

        /// <summary>
        /// Converts a 24bpp, 32bpp or 8bpp bitmap to grey rows of an 8bpp bitmap as wide (rows padded
        /// to 4 bytes) in dst, with the luma weights 30/59/11.
        /// </summary>
        public static void RgbtoGray(Bitmap src, ref byte[] dst)
        {
            int dstStride = (src.Width + 3) / 4 * 4;
            BitmapData data = src.LockBits(new Rectangle(0, 0, src.Width, src.Height), ImageLockMode.ReadOnly, src.PixelFormat);
            try
            {
                int bytesPerPixel = Image.GetPixelFormatSize(src.PixelFormat) / 8;
                byte[] line = new byte[data.Stride];
                for (int y = 0; y < src.Height && (y + 1) * dstStride <= dst.Length; y++)
                {
                    Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), line, 0, data.Stride);
                    for (int x = 0; x < src.Width; x++)
                    {
                        int p = x * bytesPerPixel;
                        dst[y * dstStride + x] = bytesPerPixel == 1 ? line[p]
                            : (byte)((line[p + 2] * 30 + line[p + 1] * 59 + line[p] * 11 + 50) / 100);
                    }
                }
            }
            finally
            {
                src.UnlockBits(data);
            }
        }

        /// <summary>
        /// The size of the box that holds a width x height rectangle turned by angle degrees.
        /// </summary>
        public static Size CalculateContainerSize(int width, int height, double angle)
        {
            double radians = angle * Math.PI / 180.0;
            double cos = Math.Abs(Math.Cos(radians));
            double sin = Math.Abs(Math.Sin(radians));
            return new Size((int)Math.Ceiling(width * cos + height * sin - 1e-9), (int)Math.Ceiling(width * sin + height * cos - 1e-9));
        }

        public static byte[] GetBytes(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static bool IsDirectoryWritable(string path, bool throwIfFails)
        {
            try
            {
                string probe = Path.Combine(path, Path.GetRandomFileName());
                using (new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception)
            {
                if (throwIfFails)
                {
                    throw;
                }
                return false;
            }
        }

        public static bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// The window bounds SaveSettings kept ("left,top,width,height,"), moved onto the screen;
        /// without them a width x height window in the middle of the screen.
        /// </summary>
        public static void CheckandCorrectFormPosition(ref Rectangle rect, ref FormStartPosition startPosition, int width, int height)
        {
            Rectangle screen = Screen.PrimaryScreen.WorkingArea;
            string[] parts = (Properties.Settings.Default.MAIN_SIZE_LEFT_TOP_WIDTH_HEIGHT ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            int[] values = new int[4];
            bool saved = parts.Length >= 4;
            for (int i = 0; saved && i < 4; i++)
            {
                saved = int.TryParse(parts[i], out values[i]);
            }
            if (saved && values[2] > 0 && values[3] > 0)
            {
                rect = new Rectangle(values[0], values[1], Math.Min(values[2], screen.Width), Math.Min(values[3], screen.Height));
            }
            else
            {
                rect = new Rectangle(screen.Left + (screen.Width - width) / 2, screen.Top + (screen.Height - height) / 2, width, height);
            }
            rect.X = Math.Max(screen.Left, Math.Min(rect.X, screen.Right - rect.Width));
            rect.Y = Math.Max(screen.Top, Math.Min(rect.Y, screen.Bottom - rect.Height));
            startPosition = FormStartPosition.Manual;
        }
    }
}
