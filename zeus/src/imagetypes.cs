/*
 * Declares the column positions of a thumbnail item, enums for filters, pixel formats, printing
 * and rotation, and serializable structs that keep filter, background and crop values as strings.
 * IMAGEPROPERTY numbers the columns by position from 0 to 77, and ImageView.LIST_ITEM_INDEX
 * repeats some of those positions as fixed numbers, so the two must change together.
 */
namespace zeus
{
    /// <summary>
    /// The columns of a thumbnail item, in the order NewListViewItem inserts them and SaveSettings
    /// reads them.
    /// </summary>
    public enum IMAGEPROPERTY
    {
        /// <summary>
        /// Values follow declaration order from 0, so inserting or removing a member shifts every
        /// later column and the fixed numbers in LIST_ITEM_INDEX.
        /// </summary>
        IMAGE_Name,
        IMAGE_CreateDate,
        IMAGE_FileName,
        IMAGE_RAW_Depth,
        IMAGE_RAW_PixelType,
        IMAGE_RAW_RowBytes,
        IMAGE_RAW_Width,
        IMAGE_RAW_Height,
        IMAGE_RAW_XRes,
        IMAGE_RAW_YRes,
        IMAGE_IP_BRIGHTNESS,
        IMAGE_IP_CONTRAST,
        IMAGE_IP_ZOOM_SMOOTHING_STRENGTH,
        IMAGE_IP_ZOOM_SMOOTHING_PRESERVE_DETAIL,
        IMAGE_IP_AUTOCROP_ENABLE,
        IMAGE_IP_FILTER,
        IMAGE_IP_FILTER_LUMINOSITY_INTESITY,
        IMAGE_IP_FILTER_DETAIL_ENHANCE_INTESITY,
        IMAGE_IP_ROTATION,
        IMAGE_RAW_ICCPROFILE_FILENAME,
        IMAGE_VERSION,
        /// <summary>
        /// The 25 weight columns run from 21 (00) to 45 (44), row digit first, forming a 5 by 5
        /// grid.
        /// </summary>
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_00,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_01,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_02,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_03,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_04,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_10,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_11,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_12,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_13,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_14,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_20,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_21,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_22,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_23,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_24,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_30,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_31,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_32,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_33,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_34,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_40,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_41,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_42,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_43,
        IMAGE_IP_FILTER_CUSTOM_WEIGHT_44,
        /// <summary>
        /// INPUT, SCALE and OFFSET follow at 46 to 48.
        /// </summary>
        IMAGE_IP_FILTER_CUSTOM_INPUT,
        IMAGE_IP_FILTER_CUSTOM_SCALE,
        IMAGE_IP_FILTER_CUSTOM_OFFSET,
        IMAGE_IP_FILTER_USM_MASK,
        IMAGE_IP_FILTER_USM_STRENGTH,
        IMAGE_IP_FILTER_USM_DARK,
        IMAGE_IP_FILTER_USM_THRESHOLD,
        IMAGE_IP_FILTER_USM_LIGHT,
        IMAGE_IP_FILTER_GB_MASK,
        IMAGE_IP_FILTER_GB_STRENGTH,
        IMAGE_IP_FILTER_GB_THRESHOLD,
        IMAGE_SCALE_VALUE,
        /// <summary>
        /// Background removal columns run from 58 to 65, with COLOR_0 to COLOR_3 at 62 to 65.
        /// </summary>
        IMAGE_IP_BGREM_ENABLE,
        IMAGE_IP_BGREM_CLARITY,
        IMAGE_IP_BGREM_STRENGTH,
        IMAGE_IP_BGREM_RATIO,
        IMAGE_IP_BGREM_COLOR_0,
        IMAGE_IP_BGREM_COLOR_1,
        IMAGE_IP_BGREM_COLOR_2,
        IMAGE_IP_BGREM_COLOR_3,
        /// <summary>
        /// The finger crop frame takes 66 to 69; the palm frame below takes 71 to 74.
        /// </summary>
        IMAGE_CROP_FINGER_FRAME_X,
        IMAGE_CROP_FINGER_FRAME_Y,
        IMAGE_CROP_FINGER_FRAME_WIDTH,
        IMAGE_CROP_FINGER_FRAME_HEIGHT,
        IMAGE_ACUARIS_FINGER_ROTATE_ANGLE,
        IMAGE_CROP_PALM_FRAME_X,
        IMAGE_CROP_PALM_FRAME_Y,
        IMAGE_CROP_PALM_FRAME_WIDTH,
        IMAGE_CROP_PALM_FRAME_HEIGHT,
        IMAGE_ACUARIS_PALM_ROTATE_ANGLE,
        IMAGE_FROM_SCANNER,
        /// <summary>
        /// The last column, index 77; the enum has 78 members.
        /// </summary>
        IMAGE_RAW_BITMAPFULLPATHFILENAME
    }

    public enum SHARPEN_FILTER { SHARPEN_FILTER_0, SHARPEN_FILTER_1, SHARPEN_FILTER_2, SHARPEN_FILTER_3, SHARPEN_FILTER_4, SHARPEN_FILTER_5, SHARPEN_FILTER_6, SHARPEN_FILTER_7, SHARPEN_FILTER_8 }

    /// <summary>
    /// Has one member more than SHARPEN_FILTER; the names they share have the same values, 0 to 8.
    /// </summary>
    public enum SHARPEN_FILTER_OLD { SHARPEN_FILTER_0, SHARPEN_FILTER_1, SHARPEN_FILTER_2, SHARPEN_FILTER_3, SHARPEN_FILTER_4, SHARPEN_FILTER_5, SHARPEN_FILTER_6, SHARPEN_FILTER_7, SHARPEN_FILTER_8, SHARPEN_FILTER_9 }

    /// <summary>
    /// Pixel layouts the image processing library takes: 24bpp BGR, 32bpp BGR plus a fourth byte,
    /// single-plane grey.
    /// </summary>
    public enum APPIP_IMAGEFORMAT { APPIP_IF_BGR, APPIP_IF_BGR0, APPIP_IF_PLANAR }

    public enum APPIP_IMAGETYPE { APPIP_IT_Color, APPIP_IT_Gray }

    [System.Serializable]
    public struct Filter_Custom
    {
        /// <summary>
        /// Named by a row digit and a column digit from 0 to 4, like the CUSTOM_WEIGHT columns;
        /// every value is held as text.
        /// </summary>
        public string weight_00, weight_01, weight_02, weight_03, weight_04, weight_10, weight_11, weight_12, weight_13, weight_14, weight_20, weight_21, weight_22, weight_23, weight_24, weight_30, weight_31, weight_32, weight_33, weight_34, weight_40, weight_41, weight_42, weight_43, weight_44;
        public string intput, scale, offset;
    }

    [System.Serializable]
    public struct Filter_USM
    {
        public string mask, strength, dark, threshold, light;
    }

    [System.Serializable]
    public struct Filter_GAUSSIANBLUR
    {
        public string mask, strength, threshold;
    }

    [System.Serializable]
    public struct BackgroundColorInfo
    {
        public string Ratio;
        /// <summary>
        /// The struct does not fix the array length; the column enum has four colour entries.
        /// </summary>
        public string[] Color;
    }

    [System.Serializable]
    public struct BackgroundRemoval
    {
        public string enable, clarity, Aggressiveness;
        public BackgroundColorInfo stInfoBgColor;
    }

    [System.Serializable]
    public struct Crop_Frame
    {
        /// <summary>
        /// The column enum holds two such frames, the finger frame at 66 to 69 and the palm frame
        /// at 71 to 74.
        /// </summary>
        public string X, Y, W, H;
    }

    /// <summary>
    /// The storage folders in the list and the one selected, kept between runs.
    /// </summary>
    [System.Serializable]
    public struct DirectoryBucket
    {
        /// <summary>
        /// An untyped ArrayList, so the element type is not checked when items are added or read
        /// back.
        /// </summary>
        public System.Collections.ArrayList list;
        public string currentPath;
    }

    /// <summary>
    /// The content of a storage folder's settings file: its thumbnails.
    /// </summary>
    [System.Serializable]
    public class ThumbnailSettings : System.Collections.Generic.List<ThumbnailBucket>
    {
    }

    /// <summary>
    /// Image processing settings; nothing reads a member yet.
    /// </summary>
    public class IPSettings
    {
    }
}

namespace ImageView
{
    /// <summary>
    /// Thumbnail item columns the viewer reads (the same columns as zeus.IMAGEPROPERTY).
    /// </summary>
    public enum LIST_ITEM_INDEX
    {
        /// <summary>
        /// Values are IMAGEPROPERTY positions: 6 and 7 are IMAGE_RAW_Width and IMAGE_RAW_Height,
        /// and 8 is IMAGE_RAW_XRes.
        /// </summary>
        REAL_WIDTH = 6,
        REAL_HEIGHT = 7,
        DPI = 8,
        /// <summary>
        /// 14 is IMAGE_IP_AUTOCROP_ENABLE.
        /// </summary>
        FITIMAGE_APPLIED = 14,
        /// <summary>
        /// 18 is IMAGE_IP_ROTATION.
        /// </summary>
        ROTATE = 18,
        /// <summary>
        /// 66 to 69 are the finger crop frame columns, and 70 is IMAGE_ACUARIS_FINGER_ROTATE_ANGLE.
        /// </summary>
        CROP_X = 66,
        CROP_Y = 67,
        CROP_WIDTH = 68,
        CROP_HEIGHT = 69,
        CROP_OFFSET_X = 70,
        /// <summary>
        /// 71 to 74 are the palm crop frame columns.
        /// </summary>
        DPI200_CROP_X = 71,
        DPI200_CROP_Y = 72,
        DPI200_CROP_WIDTH = 73,
        DPI200_CROP_HEIGHT = 74
    }

    /// <summary>
    /// The values are set explicitly, so reordering the members keeps them.
    /// </summary>
    public enum PRINT_TYPES { PRINT_TYPE_1 = 0, PRINT_TYPE_2 = 1 }

    /// <summary>
    /// Each value times 90 gives the angle in its name, so ROTATE_270 is 3.
    /// </summary>
    public enum ROTATETYPES { ROTATE_0, ROTATE_90, ROTATE_180, ROTATE_270 }
}
