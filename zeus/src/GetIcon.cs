/*
 * Fetches the Windows shell's icon for a path through SHGetFileInfo and returns a managed copy of
 * it. The caller picks large or small and open or closed, and these choices become bit flags for
 * one native call.
 */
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
            // For example, large = false and open = true give 0x100 | 0x1 | 0x2 = 0x103.
            uint flags = SHGFI_ICON | (large ? SHGFI_LARGEICON : SHGFI_SMALLICON) | (open ? SHGFI_OPENICON : 0);
            SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), flags);
            // The struct starts zeroed, so hIcon stays zero when the shell returns no icon, for
            // example for a path it cannot resolve.
            if (info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            // Icon.FromHandle does not take ownership of the handle, so a clone is returned and
            // the shell's handle is released right after with DestroyIcon.
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
