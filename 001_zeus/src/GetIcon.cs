using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace zeus
{
    /// <summary>
    /// The shell's icon for a folder or file.
    /// </summary>
    public static class GetIcon
    {
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_OPENICON = 0x2;

        [StructLayout(LayoutKind.Sequential)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll")]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// The icon of path, large or small, open or closed; null when the shell has none.
        /// </summary>
        public static Icon GetIconEx(string path, bool large, bool open)
        {
            SHFILEINFO info = new SHFILEINFO();
            uint flags = SHGFI_ICON | (large ? SHGFI_LARGEICON : SHGFI_SMALLICON) | (open ? SHGFI_OPENICON : 0);
            SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), flags);
            if (info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }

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

    /// <summary>
    /// Orders thumbnail groups by their header.
    /// </summary>
    public class ListViewGroupSorter : System.Collections.IComparer
    {
        private readonly System.Windows.Forms.SortOrder order;

        public ListViewGroupSorter(System.Windows.Forms.SortOrder order)
        {
            this.order = order;
        }

        public int Compare(object x, object y)
        {
            int result = string.Compare(((System.Windows.Forms.ListViewGroup)x).Header, ((System.Windows.Forms.ListViewGroup)y).Header, StringComparison.CurrentCulture);
            return order == System.Windows.Forms.SortOrder.Descending ? -result : result;
        }
    }
}
