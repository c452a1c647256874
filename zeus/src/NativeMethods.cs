/*
 * Declares the Win32 and native-library entry points the program calls, plus the strip-transfer
 * struct and callback type that MIIDTGAPI_SaveImage uses. Every native call is static and holds no
 * managed state; the only state is the IntPtr handles returned by the APPIPLIB CreateInstance
 * functions, which callers pass back as the first argument of that library's other calls. Register
 * the transfer callback before calling MIIDTGAPI_SaveImage, and keep the delegate referenced for
 * as long as native code may call it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace zeus
{
    /// <summary>
    /// Transfer state handed to MiidtgapiImageXferCallback for each strip MIIDTGAPI_SaveImage writes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ACQ_IMAGEMEMXFER
    {
        /// <summary>
        /// Field order and uint widths must match the native struct, since it is passed by ref with
        /// sequential layout; reordering or retyping a field shifts every later offset.
        /// </summary>
        public uint dwYOffset;
        public uint dwRows;
        public uint dwBytesPerRow;
    }

    /// <summary>
    /// Returning anything but 1 cancels the save.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int MiidtgapiImageXferCallback(ref ACQ_IMAGEMEMXFER stXfer);

    internal static class NativeMethods
    {
        /// <summary>
        /// The menu flags are combined with a bitwise OR for InsertMenu: MF_BYPOSITION | MF_STRING
        /// is 0x400 | 0 = 0x400, so MF_STRING adds no bits and wPosition is read as a zero-based
        /// index.
        /// </summary>
        public const int WM_SYSCOMMAND = 0x0112;
        public const int MF_BYPOSITION = 0x400;
        public const int MF_STRING = 0;

        /// <summary>
        /// Meant to be compared against the integer codes the native calls return; no member has
        /// the value 2, so casting a 2 gives an unnamed enum value. IMG_SUCCESS is the 1 a transfer
        /// callback returns to let the save continue.
        /// </summary>
        public enum FUNCTION_RETURN
        {
            IMG_FAIL = 0,
            IMG_SUCCESS = 1,
            IMG_CANCEL = 3
        }

        /// <summary>
        /// Returns IntPtr.Zero when no window matches; a null argument matches any class or title.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Queues the message and returns without waiting for it to be handled.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// With bRevert false, returns the handle of the window menu so items can be added with
        /// InsertMenu.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool InsertMenu(IntPtr hMenu, int wPosition, int wFlags, int wIDNewItem, string lpNewItem);

        /// <summary>
        /// A null key removes the whole section, and a null val removes just that key.
        /// </summary>
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Returns the count of characters copied, excluding the terminator. For example, with size
        /// 256 at most 255 characters arrive and longer values are cut off. def is copied when the
        /// key is missing, so retVal needs capacity of at least size.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// No CharSet is given, so string parameters are marshaled as ANSI, and bool parameters as
        /// 4-byte Win32 BOOL.
        /// </summary>
        public static class MIIDTGAPI
        {
            private const string Dll = "MIIDTGAPI.dll";

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern int MIIDTGAPI_Init(int nMode);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern int MIIDTGAPI_GatAlmedexRAWInfo(string rawFilename, ref SD_AlmedexRawImgHeader header);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern int MIIDTGAPI_ImportImageToAlmedexRaw(string srcFilename, string dstFilename, ref uint uiColor, ref uint uiPixel, ref uint uiPixel2,
                ref ushort srcDepth, ref ushort srcFormat, ref ushort srcRowBytes, ref uint uiUnderRGB, ref uint uiUnder, ref uint uiTCC);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern short MIIDTGAPI_SaveImage(string rawFilename, string dstFilename, ushort fileFormat, bool flag);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern void MIIDTGAPI_SetICCProfileFilename(bool isNone, string iccProfileFilename);

            /// <summary>
            /// Unmanaged code keeps only a function pointer, so the delegate must stay referenced
            /// in a field; if the garbage collector reclaims it, a later native call into it fails.
            /// </summary>
            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern void MIIDTGAPI_ImageXferCallBack(MiidtgapiImageXferCallback callback);

            /// <summary>
            /// The same lifetime rule applies to this delegate.
            /// </summary>
            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern void MIIDTGAPI_SetProgressCallBack(ProgressCallback callback);
        }

        public static class APPIPLIB
        {
            private const string Dll = "APPIPLIB.dll";

            /// <summary>
            /// The handle returned here is the hAFIS argument of the other AFISAPI_ calls.
            /// </summary>
            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr AFISAPI_CreateInstance();

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern int AFISAPI_Init(IntPtr hAFIS, int nMode, ushort modelCode, ushort subModelCode);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern int AFISAPI_MeasureExposure(IntPtr hAFIS, string rawFilename, short wMultiLamp, ref double pdExposure);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern int AFISAPI_EnhanceWholeImage(IntPtr hAFIS, string rawFilename, short wMultiLamp, double dExposure);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern int AFISAPI_EnhancePartImage(IntPtr hAFIS, IntPtr scan0, uint width, uint height, uint stride, uint pixelFormat, uint imageFormat, uint imageType);

            /// <summary>
            /// The handle returned here is the hResize argument of the RESIZEAPI_ and APPIPRESIZE_
            /// calls, and is released with RESIZEAPI_DisposeInstance.
            /// </summary>
            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr RESIZEAPI_CreateInstance();

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern int RESIZEAPI_Init(IntPtr hResize);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RESIZEAPI_DisposeInstance(IntPtr hResize);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint RESIZEAPI_ALMEDEXNegotiate(IntPtr hResize, short mode, string rawFilename, uint dstWidth, uint dstHeight);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern short RESIZEAPI_ALMEDEXStart(IntPtr hResize, IntPtr workMemory);

            /// <summary>
            /// The byte array is pinned only for the duration of the call, so native code must not
            /// keep its address after returning.
            /// </summary>
            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern short RESIZEAPI_ALMEDEXRun(IntPtr hResize, IntPtr workMemory, byte[] dstBuffer);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern void RESIZEAPI_ALMEDEXFinish(IntPtr hResize, IntPtr workMemory);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint RESIZEAPI_MemExNegotiate(IntPtr hResize, short mode, IntPtr scan0, uint width, uint height, uint stride, uint pixelFormat,
                ushort imageFormat, ushort imageType, uint dstWidth, uint dstHeight);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern short APPIPRESIZE_MemExStart(IntPtr hResize, IntPtr workMemory);

            /// <summary>
            /// dstBuffer has the same pinning rule, and must be sized by the caller for the rows
            /// requested.
            /// </summary>
            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern short APPIPRESIZE_MemExRun(IntPtr hResize, IntPtr workMemory, byte[] dstBuffer, uint rows);

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern void APPIPRESIZE_MemExFinish(IntPtr hResize, IntPtr workMemory);
        }

        public static class MIIGENIUS
        {
            private const string Dll = "MIIGENIUS.dll";

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern ushort C45D_GMC();

            [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
            public static extern ushort C45D_GSMC();
        }
    }
}
