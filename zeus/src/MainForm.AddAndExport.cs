/*
 * Keeps the main form's thumbnail list of scanned images: it adds images from memory streams or
 * RAW files, groups and sorts the list view by column, writes the list and window layout to disk,
 * and exports a selected image through the native MIIDTGAPI library. AddImage appends to
 * original_thumbnailArrayList and thumbnailImageList together, and SaveSettings relies on that to
 * find each item's image again through its ImageKey. Every image setting lives as subitem text on
 * the ListViewItem, indexed by IMAGEPROPERTY. The stAlmedexRawImgHeader field is shared: AddImage
 * and SaveImage both fill it from a RAW file before reading it. lastIndexofthumbnails numbers new
 * images and is saved with the list.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Ports;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Media;
using System.Data;
using System.Globalization;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using NTwain;
using NTwain.Data;
using zeus.Properties;

namespace zeus {
    public partial class MainForm : System.Windows.Forms.Form {

        /// <summary>
        /// Writes every thumbnail item to a file named "mifp" inside filepath using
        /// BinaryFormatter, then saves the last scan time and window bounds to Settings.Default. If
        /// the directory cannot be created, the user sees an error and nothing is written.
        /// </summary>
        private void SaveSettings(string filepath) {
            Log.Write("SaveSettings Start");
            if (Directory.Exists(filepath) == false) {
                try {
                    Directory.CreateDirectory(filepath);
                } catch {
                    Log.Write("SaveSettings : Create directory fail");
                    Log.Write("SaveSettings End");
                    Console.WriteLine("Failed to create " + filepath + " directory...");
                    MessageBox.Show(MDLocalize.GetString("Msg_FailCreateDirectory") + "   " + filepath, MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
            }
            // The settings file name is fixed, so each save replaces the previous file in the same
            // directory.
            string settingfilename = "mifp";
            ThumbnailSettings settingsfileproperties = new ThumbnailSettings();
            int count_thumbnailsListview = 0;
            // A single bucket holds every list item plus the current directory path, and it is the
            // only entry added to the ThumbnailSettings object.
            ThumbnailBucket thumbnailbucket = new ThumbnailBucket();
            thumbnailbucket.thumbnailPath = this.directoryBucket.currentPath;
            thumbnailbucket.thumbnails = new ArrayList();
            ThumbnailProperties settingsproperties;
            // Each ListViewItem becomes one ThumbnailProperties. Its fields are copied one by one
            // from the subitem text at the matching IMAGEPROPERTY index, so every item must have a
            // subitem at each index read here.
            foreach (ListViewItem item in this.thumbnailView.Items) {
                settingsproperties = new ThumbnailProperties();
                settingsproperties.imageName = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_Name)].Text;
                settingsproperties.createDate = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_CreateDate)].Text;
                settingsproperties.fileName = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_FileName)].Text;
                settingsproperties.raw_depth = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_Depth)].Text;
                settingsproperties.raw_pixeltype = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_PixelType)].Text;
                settingsproperties.raw_rowBytes = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_RowBytes)].Text;
                settingsproperties.raw_width = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_Width)].Text;
                settingsproperties.raw_height = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_Height)].Text;
                settingsproperties.raw_xRes = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_XRes)].Text;
                settingsproperties.raw_yRes = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_YRes)].Text;
                settingsproperties.ip_brightness = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_BRIGHTNESS)].Text;
                settingsproperties.ip_contrast = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_CONTRAST)].Text;
                settingsproperties.ip_smoothing_strength = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_ZOOM_SMOOTHING_STRENGTH)].Text;
                settingsproperties.ip_smoothing_preserveDetail = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_ZOOM_SMOOTHING_PRESERVE_DETAIL)].Text;
                settingsproperties.ip_filter = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER)].Text;
                // This field is written as the constant "1" and is not taken from the item's
                // subitems.
                settingsproperties.ip_filter_intensity = "1";
                settingsproperties.ip_filter_luminosity_intensity = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_LUMINOSITY_INTESITY)].Text;
                settingsproperties.ip_filter_detail_enh_intensity = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_DETAIL_ENHANCE_INTESITY)].Text;
                settingsproperties.ip_rotation = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_ROTATION)].Text;
                settingsproperties.iccprofilefilename = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_ICCPROFILE_FILENAME)].Text;
                settingsproperties.version = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_VERSION)].Text;
                settingsproperties.ip_filter_custom.weight_00 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_00)].Text;
                settingsproperties.ip_filter_custom.weight_01 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_01)].Text;
                settingsproperties.ip_filter_custom.weight_02 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_02)].Text;
                settingsproperties.ip_filter_custom.weight_03 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_03)].Text;
                settingsproperties.ip_filter_custom.weight_04 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_04)].Text;
                settingsproperties.ip_filter_custom.weight_10 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_10)].Text;
                settingsproperties.ip_filter_custom.weight_11 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_11)].Text;
                settingsproperties.ip_filter_custom.weight_12 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_12)].Text;
                settingsproperties.ip_filter_custom.weight_13 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_13)].Text;
                settingsproperties.ip_filter_custom.weight_14 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_14)].Text;
                settingsproperties.ip_filter_custom.weight_20 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_20)].Text;
                settingsproperties.ip_filter_custom.weight_21 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_21)].Text;
                settingsproperties.ip_filter_custom.weight_22 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_22)].Text;
                settingsproperties.ip_filter_custom.weight_23 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_23)].Text;
                settingsproperties.ip_filter_custom.weight_24 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_24)].Text;
                settingsproperties.ip_filter_custom.weight_30 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_30)].Text;
                settingsproperties.ip_filter_custom.weight_31 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_31)].Text;
                settingsproperties.ip_filter_custom.weight_32 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_32)].Text;
                settingsproperties.ip_filter_custom.weight_33 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_33)].Text;
                settingsproperties.ip_filter_custom.weight_34 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_34)].Text;
                settingsproperties.ip_filter_custom.weight_40 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_40)].Text;
                settingsproperties.ip_filter_custom.weight_41 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_41)].Text;
                settingsproperties.ip_filter_custom.weight_42 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_42)].Text;
                settingsproperties.ip_filter_custom.weight_43 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_43)].Text;
                settingsproperties.ip_filter_custom.weight_44 = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_WEIGHT_44)].Text;
                settingsproperties.ip_filter_custom.intput = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_INPUT)].Text;
                settingsproperties.ip_filter_custom.scale = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_SCALE)].Text;
                settingsproperties.ip_filter_custom.offset = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_CUSTOM_OFFSET)].Text;
                settingsproperties.ip_filter_usm.mask = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_USM_MASK)].Text;
                settingsproperties.ip_filter_usm.strength = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_USM_STRENGTH)].Text;
                settingsproperties.ip_filter_usm.dark = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_USM_DARK)].Text;
                settingsproperties.ip_filter_usm.threshold = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_USM_THRESHOLD)].Text;
                settingsproperties.ip_filter_usm.light = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_USM_LIGHT)].Text;
                settingsproperties.ip_filter_gb.mask = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_GB_MASK)].Text;
                settingsproperties.ip_filter_gb.strength = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_GB_STRENGTH)].Text;
                settingsproperties.ip_filter_gb.threshold = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_FILTER_GB_THRESHOLD)].Text;
                settingsproperties.scale_value = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_SCALE_VALUE)].Text;
                settingsproperties.ip_bgRem.enable = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_BGREM_ENABLE)].Text;
                settingsproperties.ip_bgRem.clarity = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_BGREM_CLARITY)].Text;
                settingsproperties.ip_bgRem.Aggressiveness = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_BGREM_STRENGTH)].Text;
                settingsproperties.ip_bgRem.stInfoBgColor.Ratio = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_BGREM_RATIO)].Text;
                // The background-removal colour is kept as a four-element string array, one entry
                // per COLOR_0 to COLOR_3 subitem.
                settingsproperties.ip_bgRem.stInfoBgColor.Color = new string[4];
                settingsproperties.ip_bgRem.stInfoBgColor.Color[0] = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_BGREM_COLOR_0)].Text;
                settingsproperties.ip_bgRem.stInfoBgColor.Color[1] = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_BGREM_COLOR_1)].Text;
                settingsproperties.ip_bgRem.stInfoBgColor.Color[2] = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_BGREM_COLOR_2)].Text;
                settingsproperties.ip_bgRem.stInfoBgColor.Color[3] = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_IP_BGREM_COLOR_3)].Text;

                settingsproperties.crop_finger_frame.X = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_X)].Text;
                settingsproperties.crop_finger_frame.Y = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_Y)].Text;
                settingsproperties.crop_finger_frame.W = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_WIDTH)].Text;
                settingsproperties.crop_finger_frame.H = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_CROP_FINGER_FRAME_HEIGHT)].Text;
                settingsproperties.crop_finger_frame_rotateAngle = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_ACUARIS_FINGER_ROTATE_ANGLE)].Text;
                settingsproperties.crop_palm_frame.X = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_X)].Text;
                settingsproperties.crop_palm_frame.Y = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_Y)].Text;
                settingsproperties.crop_palm_frame.W = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_WIDTH)].Text;
                settingsproperties.crop_palm_frame.H = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_CROP_PALM_FRAME_HEIGHT)].Text;
                settingsproperties.crop_palm_frame_rotateAngle = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_ACUARIS_PALM_ROTATE_ANGLE)].Text;


                settingsproperties.isFromScanner = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_FROM_SCANNER)].Text;
                settingsproperties.bitmapFullPathFileName = item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_BITMAPFULLPATHFILENAME)].Text;
                // Looks up the item's key in thumbnailImageList and uses that position to index
                // original_thumbnailArrayList. This only works while the two lists stay parallel,
                // as AddImage keeps them. A key missing from the image list gives IndexOfKey -1,
                // and ArrayList then throws.
                settingsproperties.image = (Image)original_thumbnailArrayList[thumbnailImageList.Images.IndexOfKey(item.ImageKey)];
                thumbnailbucket.thumbnails.Add(settingsproperties);
                count_thumbnailsListview++;
            }
            // The running image counter is saved along with the items, so the next number is
            // stored together with the list.
            thumbnailbucket.lastIndexofthumbnails = lastIndexofthumbnails;
            settingsfileproperties.Add(thumbnailbucket);

            // File.Create overwrites an existing file of the same name.
            System.IO.Stream stream = System.IO.File.Create(Path.Combine(filepath, settingfilename));
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(stream, settingsfileproperties);
            stream.Close();
            Settings.Default.MAIN_LastScanDate = System.DateTime.Now;
            // Stores left, top, width and height as one comma-separated string with a trailing
            // comma. For example, a window at 100,50 sized 800x600 is stored as "100,50,800,600,".
            Settings.Default.MAIN_SIZE_LEFT_TOP_WIDTH_HEIGHT = (DesktopBounds.Left + ",") + (DesktopBounds.Top + ",") + (this.Width + ",") + (this.Height + ",");
            Settings.Default.Save();
            Log.Write("SaveSettings End");
        }

        /// <summary>
        /// Adds one image to the thumbnail view. imageObject is either a MemoryStream or something
        /// whose string form is a RAW file path. The crop rectangles and scanner flag are stored on
        /// the new item, and saveBmpfilename is kept as its bitmap path. On any failure the method
        /// returns before touching the lists or the counter.
        /// </summary>
        private void AddImage(object imageObject, Rectangle cropFingerRect, Rectangle cropPalmRect, bool isfromscanner = false,string saveBmpfilename = "") {
            Log.Write("AddImage Start");
            Image image = null;

            // The branch is chosen from imageObject.ToString(). A MemoryStream reports its type
            // name, while any other object goes to the second branch, where its string form is
            // used as the RAW file name.
            string strType = imageObject.ToString();
            if (strType.Equals("System.IO.MemoryStream")) {
                image = Image.FromStream((MemoryStream)imageObject);
            }
            else if (strType.GetType().FullName.Equals("System.String")) {
                // Reads the RAW header into the shared stAlmedexRawImgHeader field. Any return
                // value other than 1 stops the add, and the header values are used below to fill
                // the item's RAW subitems.
                if (NativeMethods.MIIDTGAPI.MIIDTGAPI_GatAlmedexRAWInfo(strType, ref stAlmedexRawImgHeader) != 1) {
                    Log.Write("AddImage : MIIDTGAPI_GatAlmedexRAWInfo fail.");
                    Log.Write("AddImage End");
                    MessageBox.Show("MIIDTGAPI_GatAlmedexRAWInfo() failed!", MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                // Decodes the RAW file directly at thumbnail size as 32bpp ARGB; a null result is
                // reported to the user as no scanned image.
                image = AlmedexRawResized_IAPPIPRESIZE(strType, stAlmedexRawImgHeader, (uint)thumbNailSize, (uint)thumbNailSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                if (image == null) {
                    Log.Write("AddImage : AlmedexRawResized fail.");
                    Log.Write("AddImage End");
                    MessageBox.Show(MDLocalize.GetString("Msg_NoScannedImage"), MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
            }

            // The name and the number both come from lastIndexofthumbnails padded to six digits;
            // for example, 42 gives "000042", and the name is todayDate followed by "000042". The
            // name is also used as the image-list key and the item's key fields.
            string imagename,numbering;
            imagename = this.todayDate + string.Format("{0:d6}", lastIndexofthumbnails);
            numbering = string.Format("{0:d6}", lastIndexofthumbnails);

            // A square thumbNailSize copy without a border goes into original_thumbnailArrayList,
            // and the bordered version built from it goes into thumbnailImageList under imagename.
            // Both adds happen together so the two lists keep the same order.
            original_thumbnailArrayList.Add(MDUtilities.imageResize(image, thumbNailSize, thumbNailSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb, System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic, System.Drawing.Drawing2D.SmoothingMode.HighQuality, System.Drawing.Drawing2D.PixelOffsetMode.HighQuality));
            thumbnailImageList.Images.Add(imagename, GetThumbNail((Bitmap)original_thumbnailArrayList[(original_thumbnailArrayList.Count - 1)], thumbNailSize, thumbNailSize, thumbBorderColor, image.Width, image.Height, 0));
            // The source image can be disposed here because both lists now hold their own resized
            // bitmaps.
            image.Dispose();

            //set the culture for date and time:
            CultureInfo ci = CultureInfo.CreateSpecificCulture("en-US");
            DateTimeFormatInfo dtfi = ci.DateTimeFormat;
            dtfi.ShortDatePattern = "yyyy-MM-dd";
            dtfi.ShortTimePattern = "h:mm:ss tt";

            // Builds the item from the RAW header fields, the current Settings.Default
            // image-processing values, the crop rectangles and the scanner flag. SaveSettings
            // later reads these back as subitem text. The scale value starts as -1, both rotate
            // angles start as "0", and the filter intensity setting is passed twice.
            ListViewItem item = NewListViewItem(imagename, Settings.Default.AP_SETTING_FILE_VERSION, numbering, this.todayDate, imagename, stAlmedexRawImgHeader.wDepth.ToString(), stAlmedexRawImgHeader.wFormat.ToString(), stAlmedexRawImgHeader.dwRowBytes.ToString(), stAlmedexRawImgHeader.dwWidth.ToString(), stAlmedexRawImgHeader.dwHeight.ToString(), stAlmedexRawImgHeader.XResolution.ToString(), stAlmedexRawImgHeader.YResolution.ToString(), Settings.Default.IP_GENERAL_Brightness.ToString(), Settings.Default.IP_GENERAL_Contrast.ToString(), Settings.Default.IP_CLOTH_SmoothingStrength.ToString(), Settings.Default.IP_CLOTH_SmoothingPreserveDetail.ToString(), Settings.Default.IP_CLOTH_Filter.ToString(), Settings.Default.IP_CLOTH_FilterIntensity.ToString(), Settings.Default.IP_CLOTH_FilterIntensity.ToString(), Settings.Default.IP_GENERAL_Rotate.ToString(), System.Text.Encoding.Default.GetString(stAlmedexRawImgHeader.szICCProfileFilename), Settings.Default.IP_CLOTH_Filter_Custom_Weight_00.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_01.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_02.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_03.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_04.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_10.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_11.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_12.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_13.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_14.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_20.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_21.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_22.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_23.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_24.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_30.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_31.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_32.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_33.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_34.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_40.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_41.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_42.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_43.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Weight_44.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Input.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Scale.ToString(), Settings.Default.IP_CLOTH_Filter_Custom_Offset.ToString(), Settings.Default.IP_CLOTH_Filter_USM_MASK.ToString(), Settings.Default.IP_CLOTH_Filter_USM_STRENGTH.ToString(), Settings.Default.IP_CLOTH_Filter_USM_DARK.ToString(), Settings.Default.IP_CLOTH_Filter_USM_THRESHOLD.ToString(), Settings.Default.IP_CLOTH_Filter_USM_LIGHT.ToString(), Settings.Default.IP_CLOTH_Filter_GB_MASK.ToString(), Settings.Default.IP_CLOTH_Filter_GB_STRENGTH.ToString(), Settings.Default.IP_CLOTH_Filter_GB_THRESHOLD.ToString(), Convert.ToSingle(-1).ToString(), Settings.Default.IP_BGREM_ENABLE.ToString(), Settings.Default.IP_BGREM_CLARITY.ToString(), Settings.Default.IP_BGREM_STRENGTH.ToString(), Settings.Default.IP_BGREM_RATIO.ToString(), Settings.Default.IP_BGREM_COLOR_0.ToString(), Settings.Default.IP_BGREM_COLOR_1.ToString(), Settings.Default.IP_BGREM_COLOR_2.ToString(), Settings.Default.IP_BGREM_COLOR_3.ToString(), cropFingerRect.Left.ToString(), cropFingerRect.Top.ToString(), cropFingerRect.Width.ToString(), cropFingerRect.Height.ToString(), "0" ,cropPalmRect.Left.ToString(), cropPalmRect.Top.ToString(), cropPalmRect.Width.ToString(), cropPalmRect.Height.ToString(),"0", isfromscanner?"1":"0" ,saveBmpfilename);
            thumbnailView.Items.Add(item);

            // Rebuilds the grouping tables so the new item's column values have groups.
            UpdateThumbnailView();
            item.EnsureVisible();

            // The counter only moves forward after a successful add, so early returns do not use
            // up a number.
            lastIndexofthumbnails++;
            Log.Write("AddImage End");
        }

        /// <summary>
        /// On systems where list-view groups are supported, rebuilds one group table per column
        /// from the current items. The existing groups are cleared unless MAIN_ThumbnailsSortMethod
        /// is 1.
        /// </summary>
        void UpdateThumbnailView() {
            if (isRunningXPOrLater) {
                // Indexed by column number, so SetGroups can look up a column's table directly;
                // the array stays unset when isRunningXPOrLater is false.
                groupTables = new Hashtable[thumbnailView.Columns.Count];
                for (int i = 0; i < thumbnailView.Columns.Count; i++)
                    groupTables[i] = CreateGroupsTable(i);

                if (Settings.Default.MAIN_ThumbnailsSortMethod != 1) {
                    thumbnailView.Groups.Clear();
                }
            }
        }

        private void ShowImage(System.Drawing.Image img) {
            Log.Write("ShowImage Start");
            if (img != null) {
                this.BeginInvoke(new Action(() =>
                {
                    return;
                }));
            }
            Log.Write("ShowImage End");
        }

        /// <summary>
        /// Replaces the view's groups with the ones for column and assigns each item to the group
        /// whose name equals its subitem text. It needs groupTables filled by UpdateThumbnailView
        /// first.
        /// </summary>
        private void SetGroups(IMAGEPROPERTY column) {
            thumbnailView.Groups.Clear();

            Hashtable groups = groupTables[(int)column];
            ListViewGroup[] groupsArray = new ListViewGroup[groups.Count];
            groups.Values.CopyTo(groupsArray, 0);
            // Groups are ordered with ListViewGroupSorter in descending order before being added
            // to the view.
            Array.Sort(groupsArray, new ListViewGroupSorter(SortOrder.Descending));
            thumbnailView.Groups.AddRange(groupsArray);

            foreach (ListViewItem item in thumbnailView.Items) {
                string groupName = item.SubItems[(int)column].Text;
                // Hashtable indexing returns null for a missing key, so an item whose text has no
                // table entry, such as one added after the table was built, ends up with no group.
                item.Group = (ListViewGroup)groups[groupName];
            }
        }

        /// <summary>
        /// Maps each distinct subitem text in column to a new left-aligned ListViewGroup named
        /// after it. Repeated texts share the first group created, so the table has one entry per
        /// distinct value.
        /// </summary>
        private Hashtable CreateGroupsTable(int column) {
            Hashtable groups = new Hashtable();

            foreach (ListViewItem item in thumbnailView.Items) {
                string groupName = item.SubItems[column].Text;
                if (!groups.Contains(groupName))
                    groups.Add(groupName,new ListViewGroup(groupName, HorizontalAlignment.Left));
            }

            return groups;
        }

        /// <summary>
        /// Switches the sort order and regroups by the clicked column. Clicking a new column (when
        /// groups are supported) always starts ascending, and clicking the same column again
        /// toggles between the two orders. For example, clicking column 3 gives ascending, clicking
        /// 3 again gives descending, and a third click gives ascending again.
        /// </summary>
        private void thumbnailView_ColumnClick(object sender, ColumnClickEventArgs e) {
            Log.Write("thumbnailView_ColumnClick Start");
            if (thumbnailView.Sorting == SortOrder.Descending || (isRunningXPOrLater && e.Column != groupColumn)) {
                thumbnailView.Sorting = SortOrder.Ascending;
            } else {
                thumbnailView.Sorting = SortOrder.Descending;
            }
            // The clicked column is remembered so the next click can tell whether the same column
            // was chosen.
            groupColumn = e.Column;
            if (isRunningXPOrLater)
                SetGroups((IMAGEPROPERTY)e.Column);
            Log.Write("thumbnailView_ColumnClick End");
        }

        /// <summary>
        /// Receives progress from the native save and puts value directly into progressBar, so
        /// value must lie within the bar's Minimum and Maximum or the assignment throws.
        /// progressCount counts the calls and is reset to 1 by SaveImage before each save.
        /// </summary>
        public void ProgressCallbackfunc(ushort value) {
            Log.Write(string.Format("ProgressCallbackfunc Start : value = {0}, progressCount = {1}",value,progressCount));
            progressCount++;
            this.progressBar.Value = value;
            Log.Write("ProgressCallbackfunc End");
        }

        /// <summary>
        /// Image-transfer callback registered before each save; it does nothing with stXfer and
        /// always returns 1.
        /// </summary>
        public int MiidtgapiXferCallbackfunc(ref ACQ_IMAGEMEMXFER stXfer) {
            return 1;
        }

        /// <summary>
        /// Exports the first selected thumbnail to a file the user picks. Nothing happens if no
        /// item is selected or the dialog is cancelled.
        /// </summary>
        private void saveasBtn_Click(object sender, System.EventArgs e) {
            Log.Write("saveasBtn_Click Start");
            if (this.thumbnailView.SelectedItems.Count == 0) {
                Log.Write("saveasBtn_Click End : no items selected");
                return;
            }

            System.DateTime now = System.DateTime.Now;
            // The default file name is the current local time as 14 digits in year, month, day,
            // hour, minute, second order.
            string current_time = String.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);

            System.Windows.Forms.SaveFileDialog savedlg = new System.Windows.Forms.SaveFileDialog();
            savedlg.FileName = current_time;
            savedlg.DefaultExt = ".jpg";
            savedlg.Filter = "JPeg Image|*.jpg|Tif Image|*.tif|Bitmap Image|*.bmp";
            savedlg.Title = MDLocalize.GetString("Msg_SaveImage");
            DialogResult dlgsave = savedlg.ShowDialog();
            if (dlgsave != DialogResult.OK) {
                savedlg.Dispose();
                savedlg = null;
                return;
            }
            // Maps the chosen filter entry to the format code the native save expects: entry 1
            // gives 102, entry 2 gives 0, entry 3 gives 2. The starting value 2 applies if the
            // index matches no case.
            UInt16 fileformat = 2;
            switch (savedlg.FilterIndex) {
                case 1:
                    fileformat = 102;
                    break;
                case 2:
                    fileformat = 0;
                    break;
                case 3:
                    fileformat = 2;
                    break;
            }

            // The form is disabled and shows a wait cursor while SaveImage runs on the UI thread,
            // then both are restored. Only the first selected item is exported, and no overwrite
            // check is done because the dialog handles that.
            this.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            SaveImage(thumbnailView.SelectedItems[0], savedlg.FileName, fileformat, Ini.isshowexportprogress, false);
            savedlg.Dispose();
            this.Enabled = true;
            this.Cursor = Cursors.Default;

            Log.Write("saveasBtn_Click End");
        }

        /// <summary>
        /// Converts the item's RAW file to dstfilename in the given format through
        /// MIIDTGAPI_SaveImage. It returns 0 for any check that fails before the save. Otherwise it
        /// returns the native result, and a non-success result shows a message and deletes any
        /// partial output. Exceptions are caught and shown, and the result so far is returned.
        /// </summary>
        private int SaveImage(ListViewItem item, string dstfilename, UInt16 fileformat, bool isShowProgressBar, bool isCheckFileExisted) {
            int result = 0;
            try {
                Log.Write("SaveImage Start");
                string rawfilename = null;

                if (item == null) {
                    MessageBox.Show(this, MDLocalize.GetString("Msg_SaveImageError_ItemIsNull"), MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Log.Write("SaveImage End : selected item is null");
                    return result;
                }

                if (isShowProgressBar) {
                    progressBar.Value = 0;
                    progressBar.Show();
                }

                // The callback delegates are kept in fields so they stay reachable while the
                // native library may call them; a delegate held only in a local could be
                // collected. When no progress bar is wanted and none was made earlier, the
                // progress field is still null and null is registered.
                if (isShowProgressBar && this.progresscallbackfunc == null) {
                    this.progresscallbackfunc = new ProgressCallback(ProgressCallbackfunc);
                }

                if (this.imgxfercallbackfunc == null) {
                    this.imgxfercallbackfunc = new MiidtgapiImageXferCallback(MiidtgapiXferCallbackfunc);
                }

                // Both callbacks are registered on every call, before the RAW header is read and
                // the save starts.
                NativeMethods.MIIDTGAPI.MIIDTGAPI_ImageXferCallBack(this.imgxfercallbackfunc);
                NativeMethods.MIIDTGAPI.MIIDTGAPI_SetProgressCallBack(this.progresscallbackfunc);

                // Reads the RAW header again from the item's RAW file into the shared field; the
                // header's row bytes and height are used below for the free-space check.
                rawfilename = getrawfilename(item);
                if (NativeMethods.MIIDTGAPI.MIIDTGAPI_GatAlmedexRAWInfo(rawfilename, ref stAlmedexRawImgHeader) != 1) {
                    Log.Write("SaveImage : MIIDTGAPI_GatAlmedexRAWInfo fail");
                    MessageBox.Show(this, string.Format(MDLocalize.GetString("Msg_GetRawInfoError") + "\n{0}", rawfilename), MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    result = 0;
                    if (isShowProgressBar) progressBar.Hide();
                    Log.Write("SaveImage End");
                    return result;
                }

                if (string.IsNullOrEmpty(dstfilename)) {
                    Log.Write("SaveImage : dstfilename == null");
                    MessageBox.Show(MDLocalize.GetString("Msg_GetFileNameError"), MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    result = 0;
                    if (isShowProgressBar) progressBar.Hide();
                    Log.Write("SaveImage End");
                    return result;
                }

                // Only when asked, an existing target triggers a prompt: OK deletes the old file,
                // and Cancel switches to the name returned by MDUtilities.AutoAddIndexToFileName.
                if (isCheckFileExisted) {
                    if (File.Exists(dstfilename)) {
                        DialogResult ret = MessageBox.Show(dstfilename + "\n\n" + MDLocalize.GetString("Msg_FileAlreadyExist"), MDUtilities.twainAPName, MessageBoxButtons.OKCancel);
                        if (ret == System.Windows.Forms.DialogResult.OK) {
                            File.Delete(dstfilename);
                        }
                        else {
                            dstfilename = MDUtilities.AutoAddIndexToFileName(dstfilename);
                        }
                    }
                }

                // Creates the target's parent directory; CreateDirectory does nothing if it
                // already exists.
                if (!Directory.Exists(dstfilename)) {
                    Directory.CreateDirectory(Path.GetDirectoryName(dstfilename));
                }

                // The space needed is estimated as row bytes times height; for example, 6000 row
                // bytes times 4000 rows is 24,000,000 bytes.
                MDUtilities.fileSizeToCheck = stAlmedexRawImgHeader.dwRowBytes * stAlmedexRawImgHeader.dwHeight;
                if (MDUtilities.CheckHDDAvailableFreeSpace(dstfilename) == false) {
                    Log.Write("SaveImage : CheckHDDAvailableFreeSpace fail");
                    MessageBox.Show(MDLocalize.GetString("Msg_HDDFreeSpace"), MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    result = 0;
                    if (isShowProgressBar) progressBar.Hide();
                    Log.Write("SaveImage End");
                    return result;
                }

                // Passes the item's ICC profile name to the native library. The flag is true when
                // that subitem text is empty and false when it holds a name.
                if (string.IsNullOrEmpty(item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_ICCPROFILE_FILENAME)].Text)) {
                    NativeMethods.MIIDTGAPI.MIIDTGAPI_SetICCProfileFilename(true, item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_ICCPROFILE_FILENAME)].Text);
                }
                else {
                    NativeMethods.MIIDTGAPI.MIIDTGAPI_SetICCProfileFilename(false, item.SubItems[(int)(IMAGEPROPERTY.IMAGE_RAW_ICCPROFILE_FILENAME)].Text);
                }
                // Resets the callback counter and the bar so progress from a previous save is not
                // carried over.
                this.progressCount = 1;
                if (isShowProgressBar) this.progressBar.Value = 0;

                Log.Write("SaveImage : MIIDTGAPI_SaveImage Start");
                result = NativeMethods.MIIDTGAPI.MIIDTGAPI_SaveImage(rawfilename, dstfilename, fileformat, false);
                Log.Write(string.Format("SaveImage : MIIDTGAPI_SaveImage End, result = {0}.  (0 : Fail, 1 : Success, 3 : Cancel)", result));

                // Any result other than success is shown. Fail and cancel get localized text, and
                // any other code is shown as its number.
                if (result != (int)NativeMethods.FUNCTION_RETURN.IMG_SUCCESS) {
                    string err_msg = Convert.ToString(result);
                    if (result == (int)NativeMethods.FUNCTION_RETURN.IMG_FAIL) {
                        err_msg = string.Format(MDLocalize.GetString("Msg_SaveImageError_AlmedexDtgAPISaveImageError"), MDLocalize.GetString("Msg_Fail"));
                    } else if (result == (int)NativeMethods.FUNCTION_RETURN.IMG_CANCEL) {
                        err_msg = string.Format(MDLocalize.GetString("Msg_SaveImageError_AlmedexDtgAPISaveImageError"), MDLocalize.GetString("Msg_Cancel"));
                    }

                    MessageBox.Show(this, err_msg, MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    //delete image
                    if (File.Exists(dstfilename)) {
                        File.Delete(dstfilename);
                    }
                }
            } catch (Exception e) {
                // The bar is hidden on the exception path too, because the normal hide at the end
                // is skipped by the return.
                if (isShowProgressBar) progressBar.Hide();
                Log.Write(string.Format("SaveImage End : {0}", e.Message));
                MessageBox.Show(null, e.Message, MDUtilities.twainAPName, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Error);
                return result;
            }

            if (isShowProgressBar) progressBar.Hide();
            Log.Write("SaveImage End");
            return result;
        }
    }
}
