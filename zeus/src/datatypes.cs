using System.Runtime.InteropServices;

namespace zeus
{
    //typedefs;
    //===========================
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
    public struct OEMHeader
    {
        /// <summary>
        /// Pack = 4 with Unicode charset makes each char two bytes, so the description buffer is
        /// 1024 bytes; changing the pack value or field order shifts every offset the native side
        /// reads.
        /// </summary>
        public ushort wVersion;
        /// <summary>
        /// SizeConst fixes the array length for marshaling; assign exactly 512 elements or
        /// marshaling the struct fails.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
        public char[] szDescription;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 511)]
        public ushort[] cReserved;
    }

    public enum PRESETINDEX { M1, M2, M3, M4 };

    public enum PRINTTYPE { FINGER, PALM }

    /// <summary>
    /// Pack = 1 keeps the four ints contiguous with no padding, matching a 16-byte native
    /// rectangle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct RECT
    {
        public int Left;                 // x position of upper-left corner
        public int Top;                  // y position of upper-left corner
        public int Right;                // x position of lower-right corner
        public int Bottom;               // y position of lower-right corner
    }

    public enum RulerType
    {
        None,
        Inner,
        Outer
    }

    /// <summary>
    /// Pack = 1 removes all padding, so field order and widths must match the native header byte
    /// for byte; inserting or reordering a field shifts every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SD_AlmedexRawImgHeader
    {
        public uint dwHeaderSize;
        public byte cVerMajor;
        public byte cVerMinor;
        /// <summary>
        /// Fixed 64-byte field; the array must hold exactly 64 elements when marshaled to native
        /// code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szCompany;
        public ushort wDepth;
        public ushort wFormat;
        public uint dwRowBytes;
        public uint dwWidth;
        public uint dwHeight;
        public uint XResolution;
        public uint YResolution;
        public ushort wCheckHeight;
        /// <summary>
        /// Stored as bytes rather than chars, so the file name is a narrow string in a fixed
        /// 256-byte buffer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] szICCProfileFilename;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] cReserved;
    }


    /// <summary>
    /// Same byte-exact packing rule as the raw image header; the native layout decides the field
    /// order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SD_AlmedexScaleImageInfo
    {
        public uint dwScaleImageIndex;
        public ushort wDepth;
        public ushort wFormat;
        public uint dwRowBytes;
        public uint dwWidth;
        public uint dwHeight;
        public uint XResolution;
        public uint YResolution;
        public uint dwSliceImageWidth;
        public uint dwSliceImageHeight;
        public ushort wSliceImageRowCounts;
        public ushort wSliceImageColumnCounts;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] cReserved;
    }

    /// <summary>
    /// Serializable because preset buckets are persisted; renaming or retyping fields breaks
    /// reading data saved earlier.
    /// </summary>
    [System.Serializable]
    public struct PresetBucket
    {
        /// <summary>
        /// Untyped list, so items must be cast on read and a wrong element type fails only at
        /// runtime.
        /// </summary>
        public System.Collections.ArrayList settings;
    }

    [System.Serializable]
    public struct PresetProperties
    {
        public ushort lampStatus;
        public ushort autoExposure;
        public float manualExposureTime;
        public float autoExposureTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        public byte[] cReserved;
    }

    /// <summary>
    /// Field widths and order define the saved scan data layout; the reserved block keeps room for
    /// growth without changing the size.
    /// </summary>
    [System.Serializable]
    public struct SD_ScannedSaveBitmapDat
    {
        public int nVerMajor;
        public int nVerMinor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szCompany;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] szAPName;
        public ushort wDepth;
        public ushort wFormat;
        public uint dwRowBytes;
        public uint dwWidth;
        public uint dwHeight;
        public uint XResolution;
        public uint YResolution;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 768)]
        public byte[] cReserved;
    };


    public enum THUMB_SORT { NONE, IMAGE_25D }

    /// <summary>
    /// Serializable, so field names and types form the persisted format.
    /// </summary>
    [System.Serializable]
    public struct ThumbnailBucket
    {
        public string thumbnailPath;
        public System.Collections.ArrayList thumbnails;
        public int lastIndexofthumbnails;
    }

    [System.Serializable]
    public struct ThumbnailProperties
    {
        public string imageName;
        public string createDate;
        public string fileName;
        /// <summary>
        /// All raw and ip values are strings, so numeric settings must be parsed on use and can
        /// fail on bad text.
        /// </summary>
        public string raw_depth;            //raw = ref to original scan settings
        public string raw_pixeltype;        //raw = ref to original scan settings
        public string raw_rowBytes;         //raw = ref to original scan settings
        public string raw_width;            //raw = ref to original scan settings
        public string raw_height;           //raw = ref to original scan settings
        public string raw_xRes;             //raw = ref to original scan settings
        public string raw_yRes;             //raw = ref to original scan settings
        public string ip_brightness;        //ip = ref to post processing
        public string ip_contrast;          //ip = ref to post processing
        public string ip_smoothing_strength;        //ip = ref to post processing
        public string ip_smoothing_preserveDetail;  //ip = ref to post processing
        public string ip_filter;                    //ip = ref to post processing
        public string ip_filter_intensity;          //ip = ref to post processing
        public string ip_filter_luminosity_intensity;   //ip = ref to post processing
        public string ip_filter_detail_enh_intensity;    //ip = ref to post processing
        public string ip_rotation;                  //ip = ref to post processing
        public string iccprofilefilename;
        public string version;
        public Filter_Custom ip_filter_custom;
        public Filter_USM ip_filter_usm;
        public Filter_GAUSSIANBLUR ip_filter_gb;
        public string scale_value;   //thumbnail scale display value
        public BackgroundRemoval ip_bgRem;
        public Crop_Frame crop_finger_frame;
        public string crop_finger_frame_rotateAngle;
        public Crop_Frame crop_palm_frame;
        public string crop_palm_frame_rotateAngle;
        public string isFromScanner;
        public string bitmapFullPathFileName;
        /// <summary>
        /// System.Drawing.Image is serializable, so binary serialization of this struct writes the
        /// image with it.
        /// </summary>
        public System.Drawing.Image image;
    }

    /// <summary>
    /// Cdecl must match the native caller, otherwise the stack is unbalanced after each callback;
    /// keep the delegate referenced while native code holds it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ProgressCallback(ushort value);


}
