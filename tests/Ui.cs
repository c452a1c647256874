/*
 * Gives the tests one UI thread with its own message loop, started by the static constructor, and
 * Run carries test code onto it and exceptions back out. While a handler runs, the timers from
 * AnswerDialogs close modal dialogs and record their text until StopAnswering is called.
 * Reflection helpers call MainForm's private handlers and read or write its fields and user
 * settings. The other helpers make folders under Root and image files to scan or import. Parallel
 * test runs are off for the assembly, because all tests share this thread, the environment
 * variables and the program's statics.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiFP.Tests
{
    /// <summary>
    /// Runs the program's forms on one UI thread with a message loop, answers its dialogs, and
    /// reaches MainForm's private members as its own handlers do.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// The hidden form whose Invoke carries work to the UI thread. It is assigned only after
        /// that thread has created its handle.
        /// </summary>
        private static Form host;
        /// <summary>
        /// The name includes the process id, so separate test runs never share folders.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "mifp-tests-" + Process.GetCurrentProcess().Id);

        static Ui()
        {
            // The program keeps its folders, settings and logs under the user's configuration.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            // Both variables are set before any test can reach this class, and Root is already
            // initialised when this runs.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
            // The UI thread must not touch this class's statics while they are being set up.
            var ready = new ManualResetEvent(false);
            Form created = null;
            var thread = new Thread(() =>
            {
                created = new Form();
                // Reading Handle creates the window now, because Invoke needs a handle before any
                // work can be sent to this thread.
                IntPtr handle = created.Handle;
                ready.Set();
                // Application.Run with no form keeps this thread pumping messages for the life of
                // the process.
                Application.Run();
            });
            // Windows Forms needs a single-threaded apartment, and the background flag lets the
            // process exit while the loop is still running.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            host = created;
        }

        public static T Run<T>(Func<T> f)
        {
            T result = default(T);
            Exception error = null;
            // Invoke blocks until the delegate has run on the UI thread. Catching inside the
            // delegate keeps the exception out of the message loop.
            host.Invoke(new MethodInvoker(() =>
            {
                try { result = f(); } catch (Exception ex) { error = ex; }
            }));
            if (error != null)
            {
                // The original exception is kept as the inner exception, and the message says it
                // came from the UI thread.
                throw new Exception("on the UI thread: " + error.Message, error);
            }
            return result;
        }

        public static void Run(Action a)
        {
            Run(() => { a(); return 0; });
        }

        /// <summary>Pumps the UI thread's messages until done() or the time runs out.</summary>
        public static bool PumpUntil(Func<bool> done, int milliseconds = 30000)
        {
            var watch = Stopwatch.StartNew();
            // done is checked before the clock, so a condition that is already true returns at
            // once.
            while (!done())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                // This is meant to be called on the UI thread, inside Run. DoEvents handles queued
                // messages, timers and handlers included, and the short sleep keeps the loop from
                // spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Answers every modal dialog the program opens while it is armed: answer gets the dialog
        /// and its text (a message box's message) and closes it. Returns the texts seen.
        /// </summary>
        public static List<string> AnswerDialogs(Func<Form, string, bool> answer)
        {
            var seen = new List<string>();
            // A Windows Forms timer ticks on the UI thread, including inside a dialog's modal
            // loop, which is how a dialog the program is waiting on gets answered.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Only the topmost dialog is answered, the one the user would see.
                Form top = null;
                // Of the modal, visible forms, the last one in OpenForms order is taken.
                foreach (Form form in ApplicationOpenForms())
                {
                    if (form.Modal && form.Visible)
                    {
                        top = form;
                    }
                }
                if (top != null)
                {
                    // The timer is stopped while answering, so the next tick cannot enter again
                    // while answer is still running.
                    timer.Stop();
                    string text = MessageText(top);
                    seen.Add(text);
                    if (!answer(top, text))
                    {
                        // Setting DialogResult on a modal form closes it.
                        top.DialogResult = DialogResult.OK;
                    }
                    timer.Start();
                }
            };
            timer.Start();
            // Every call adds another timer, and each keeps running until StopAnswering.
            openTimers.Add(timer);
            return seen;
        }

        private static readonly List<System.Windows.Forms.Timer> openTimers = new List<System.Windows.Forms.Timer>();

        public static void StopAnswering()
        {
            foreach (var timer in openTimers)
            {
                timer.Stop();
                timer.Dispose();
            }
            openTimers.Clear();
        }

        private static IEnumerable<Form> ApplicationOpenForms()
        {
            foreach (Form form in Application.OpenForms)
            {
                yield return form;
            }
        }

        private static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            // Dialogs without that private field give their title instead.
            return field != null ? (string)field.GetValue(form) : form.Text;
        }

        /// <summary>The program's user setting of that name (Properties.Settings).</summary>
        public static object Setting(string name, object value = null)
        {
            Type settings = typeof(zeus.MainForm).Assembly.GetType("zeus.Properties.Settings");
            // Default is the shared settings instance, reached by reflection into the program's
            // assembly.
            object instance = settings.GetProperty("Default").GetValue(null);
            PropertyInfo property = settings.GetProperty(name);
            // Null means read only, so a setting cannot be set to null this way.
            if (value != null)
            {
                property.SetValue(instance, value);
            }
            return property.GetValue(instance);
        }

        public static object Call(object target, string method, params object[] args)
        {
            // The name must be unique on the type, or GetMethod throws for the ambiguity.
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                // Rethrows the handler's own exception instead of the reflection wrapper, so tests
                // can assert on its type and message.
                throw ex.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            // Private fields declared on base classes are not found through the runtime type.
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>A new empty folder under the tests' root.</summary>
        public static string NewFolder(string name)
        {
            // Eight hex characters of a new Guid keep repeated calls from colliding.
            string path = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>A picture of width x height at dpi, in a gradient from dark to light times scale.</summary>
        public static Bitmap Picture(int width, int height, float dpi, bool grey, double scale = 1.0)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            bitmap.SetResolution(dpi, dpi);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // v is (x + y) / (width + height) of 255, times scale: at (100, 50) in a 400 ×
                    // 300 picture with scale 1, 150 × 255 / 700 ≈ 54.6, cut to 54.
                    int v = (int)((x + y) * 255.0 / (width + height) * scale);
                    // Grey sets all three channels to v. In colour, red rises with v, green falls,
                    // and blue cycles with x.
                    bitmap.SetPixel(x, y, grey ? Color.FromArgb(v, v, v) : Color.FromArgb(v, 255 - v, (x * 7) % 256));
                }
            }
            return bitmap;
        }

        /// <summary>The picture as an 8-bit indexed grey bitmap file.</summary>
        public static void SaveGreyBmp(Bitmap picture, string path)
        {
            using (var grey = new Bitmap(picture.Width, picture.Height, PixelFormat.Format8bppIndexed))
            {
                // Entry i is grey level i, so a pixel's index equals its grey value.
                ColorPalette palette = grey.Palette;
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                grey.Palette = palette;
                grey.SetResolution(picture.HorizontalResolution, picture.VerticalResolution);
                // Indexed pixels cannot be set with SetPixel, so each row is written into the
                // locked bits instead.
                BitmapData data = grey.LockBits(new Rectangle(0, 0, grey.Width, grey.Height), ImageLockMode.WriteOnly, grey.PixelFormat);
                byte[] line = new byte[data.Stride];
                for (int y = 0; y < grey.Height; y++)
                {
                    for (int x = 0; x < grey.Width; x++)
                    {
                        // Only the red channel is taken, which for a grey picture is its level.
                        line[x] = picture.GetPixel(x, y).R;
                    }
                    // The whole stride is copied, and the bytes past the width stay zero as
                    // padding.
                    System.Runtime.InteropServices.Marshal.Copy(line, 0, IntPtr.Add(data.Scan0, y * data.Stride), data.Stride);
                }
                grey.UnlockBits(data);
                grey.Save(path, ImageFormat.Bmp);
            }
        }

        /// <summary>A TIFF of 1-bit pixels, which the import refuses.</summary>
        public static void SaveOneBitTiff(string path, int width, int height)
        {
            int rowBytes = (width + 7) / 8;
            // Standard TIFF entries of tag, type (3 for 16-bit, 4 for 32-bit) and value: width,
            // height, 1 bit per sample, no compression, photometric 1, strip offset, one sample
            // per pixel, all rows in one strip, and strip byte count.
            var tags = new List<ushort[]>
            {
                new ushort[] { 256, 3, (ushort)width }, new ushort[] { 257, 3, (ushort)height }, new ushort[] { 258, 3, 1 },
                new ushort[] { 259, 3, 1 }, new ushort[] { 262, 3, 1 }, new ushort[] { 273, 4, 0 }, new ushort[] { 277, 3, 1 },
                new ushort[] { 278, 3, (ushort)height }, new ushort[] { 279, 4, (ushort)(rowBytes * height) }
            };
            // 8 header bytes, the 2-byte entry count, 12 bytes per entry and the 4-byte
            // next-directory offset give 8 + 2 + 108 + 4 = 122, where the pixels start.
            int dataOffset = 8 + 2 + tags.Count * 12 + 4;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 });
                // The first directory starts right after the 8-byte header.
                w.Write(8);
                w.Write((ushort)tags.Count);
                foreach (ushort[] tag in tags)
                {
                    w.Write(tag[0]);
                    w.Write(tag[1]);
                    // Each entry holds one value in its 4-byte field, and the strip offset entry
                    // gets dataOffset.
                    w.Write(1);
                    w.Write(tag[0] == 273 ? dataOffset : (int)tag[2]);
                }
                // A zero next-directory offset ends the directory chain after this one image.
                w.Write(0);
                for (int i = 0; i < rowBytes * height; i++)
                {
                    w.Write((byte)(i % 2 == 0 ? 0xAA : 0x55));
                }
            }
        }
    }
}
