using System;
using System.IO;
using System.Threading;

namespace zeus
{
    /// <summary>
    /// The program's log, a text file under the user's application data.
    /// </summary>
    public static class Log
    {
        private static readonly object logLock = new object();

        public static string LogFileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torviza", "MiFP.log"); }
        }

        public static void Write(string message)
        {
            Append(LogFileName, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, message, Environment.NewLine));
        }

        /// <summary>
        /// Writes the characters as they are, e.g. "\n" for a blank line between jobs.
        /// </summary>
        public static void EscapeChar(string chars)
        {
            Append(LogFileName, chars);
        }

        internal static void Append(string fileName, string text)
        {
            lock (logLock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    File.AppendAllText(fileName, text);
                }
                catch (IOException)
                {
                    // A log that cannot be written must not stop the program.
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }

    /// <summary>
    /// The scan log: the exposure each scan measured and each scan's end.
    /// </summary>
    public static class ScanLog
    {
        public static string LogFileName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torviza", "MiFP_Scan.log"); }
        }

        public static void Write(float exposure)
        {
            Log.Append(LogFileName, string.Format("{0:yyyy-MM-dd HH:mm:ss} Exposure = {1}{2}", DateTime.Now, exposure, Environment.NewLine));
        }

        public static void WriteEnd(string fileName, string text)
        {
            Log.Append(LogFileName, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} : {2}{3}", DateTime.Now, fileName, text, Environment.NewLine));
        }
    }
}
