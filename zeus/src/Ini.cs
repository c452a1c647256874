/*
 * Reads two settings from an INI file with GetPrivateProfileString and overwrites the static
 * defaults. A missing key falls back to the default string passed in.
 */
using System.Text;

namespace zeus
{
    /// <summary>
    /// The program's own parameters, from MiFP.ini beside the program.
    /// </summary>
    public static class Ini
    {
        /// <summary>Scans one click of Scan runs.</summary>
        public static int nTotalScanJobs = 1;
        /// <summary>Whether Save shows its progress.</summary>
        public static bool isshowexportprogress = true;

        public static void LoadIni(string fileName)
        {
            Log.Write("LoadIni Start");
            int jobs;
            // A value that is not a number, or is zero or negative, leaves nTotalScanJobs as it
            // was.
            if (int.TryParse(ReadString("Scan", "TotalScanJobs", "1", fileName), out jobs) && jobs > 0)
            {
                nTotalScanJobs = jobs;
            }
            // Only exactly "0" turns progress off, so "2" or "no" both count as on.
            isshowexportprogress = ReadString("Export", "ShowProgress", "1", fileName) != "0";
            Log.Write(string.Format("LoadIni End : nTotalScanJobs = {0}, isshowexportprogress = {1}", nTotalScanJobs, isshowexportprogress));
        }

        private static string ReadString(string section, string key, string def, string fileName)
        {
            StringBuilder value = new StringBuilder(256);
            NativeMethods.GetPrivateProfileString(section, key, def, value, value.Capacity, fileName);
            // Trimming makes " 0 " match "0". The 256-character buffer cuts off longer values.
            return value.ToString().Trim();
        }
    }
}
