namespace zeus
{
    /// <summary>
    /// Items the main window adds to its system menu.
    /// </summary>
    public static class SysMenu
    {
        public const int SYSMENU_HELP_ID = 0x1000;
        public const int SYSMENU_ABOUT_ID = 0x1001;
    }

    public static class AFISAPI
    {
        /// <summary>
        /// File formats of saved scans; a finger image is saved as a bitmap (SaveImage's BMP code).
        /// </summary>
        public static class ScannedImageTypes
        {
            public const ushort FINGER_IMAGE = 2;
        }
    }
}
