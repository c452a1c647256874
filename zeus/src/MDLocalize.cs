using System.Globalization;
using System.Resources;
using System.Threading;

namespace zeus
{
    /// <summary>
    /// The program's strings, from its string table (Properties/Strings.resx).
    /// </summary>
    public static class MDLocalize
    {
        private static ResourceManager resourceManager;

        /// <summary>
        /// Loads the string table for the current UI culture; false when the table is missing.
        /// </summary>
        public static bool InitUICulture()
        {
            try
            {
                ResourceManager manager = new ResourceManager("zeus.Properties.Strings", typeof(MDLocalize).Assembly);
                if (manager.GetResourceSet(Thread.CurrentThread.CurrentUICulture, true, true) == null)
                {
                    return false;
                }
                resourceManager = manager;
                return true;
            }
            catch (MissingManifestResourceException)
            {
                return false;
            }
        }

        /// <summary>
        /// The string for key; the key itself when the table has no such string.
        /// </summary>
        public static string GetString(string key)
        {
            if (resourceManager == null && !InitUICulture())
            {
                return key;
            }
            return resourceManager.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }
    }
}
