/*
 * Builds the list-view rows that carry each image's scan and processing settings, works out the
 * next free thumbnail number from the raw files in a folder, imports image files chosen by the
 * user, and manages the list of storage folders. The folder list lives in `directoryBucket`
 * (`list` plus `currentPath`). `LoadDirectory` fills it from a binary file in the roaming
 * application-data folder, `SaveDirectory` writes it back, and `InitDirectorylistView` shows it in
 * `directorylistView`, so the view reflects the saved folders only after `LoadDirectory` has run.
 * The view and its two image lists are filled in the same order, so an item's index also finds its
 * icon. `dirDeleteBtn_Click` relies on that, and it also uses the setting
 * `DIRECTORY_Remove_Method` to choose whether a removed folder is deleted from disk as well.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Collections.Generic;
using NTwain;
using NTwain.Data;

namespace zeus
{
    public partial class MainForm : Form
    {
        #region Functions
        /// <summary>
        /// Packs one image's metadata into a `ListViewItem` whose subitems sit at the fixed
        /// positions 0 to 77 given by each `Insert` call. Code that reads these rows back by index
        /// depends on that layout, so adding or moving a value means shifting every later index in
        /// step. Only the filter-related values fall back to the saved `IP_CLOTH_*` settings when
        /// they are null. The other strings are stored exactly as passed, null included.
        /// </summary>
        public ListViewItem NewListViewItem(string imagekey,
            string version,
            string imageName, string createDate, string fileName,
            string raw_depth, string raw_pixeltype, string raw_rowBytes, string raw_width, string raw_height, string raw_xRes, string raw_yRes,
            string ip_brightness, string ip_contrast,
            string ip_smoothing_strength, string ip_smoothing_preserveDetail, string ip_filter,
            string ip_filter_luminosity_intensity, string ip_filter_detail_enh_intensity, string ip_rotation,
            string iccprofilefilename,
            string ip_filter_custom_weight_00, string ip_filter_custom_weight_01, string ip_filter_custom_weight_02, string ip_filter_custom_weight_03,
            string ip_filter_custom_weight_04, string ip_filter_custom_weight_10, string ip_filter_custom_weight_11, string ip_filter_custom_weight_12,
            string ip_filter_custom_weight_13, string ip_filter_custom_weight_14, string ip_filter_custom_weight_20, string ip_filter_custom_weight_21,
            string ip_filter_custom_weight_22, string ip_filter_custom_weight_23, string ip_filter_custom_weight_24, string ip_filter_custom_weight_30,
            string ip_filter_custom_weight_31, string ip_filter_custom_weight_32, string ip_filter_custom_weight_33, string ip_filter_custom_weight_34, 
            string ip_filter_custom_weight_40, string ip_filter_custom_weight_41, string ip_filter_custom_weight_42, string ip_filter_custom_weight_43, 
            string ip_filter_custom_weight_44, string ip_filter_custom_input, string ip_filter_custom_scale, string ip_filter_custom_offset,
            string ip_filter_usm_mask, string ip_filter_usm_strength, string ip_filter_usm_dark, string ip_filter_usm_threshold, 
            string ip_filter_usm_light, string ip_filter_gb_mask, string ip_filter_gb_strength,  string ip_filter_gb_threshold,
            string scale_value,
            string ip_bgRem_enable, string ip_bgRem_clarity, string ip_bgRem_strength, string ip_bgRem_ratio,
            string ip_bgRem_color_0, string ip_bgRem_color_1, string ip_bgRem_color_2, string ip_bgRem_color_3,
            string cropFingerRect_x, string cropFingerRect_y, string cropFingerRect_w, string cropFingerRect_h, string cropFingerRect_Angle,
            string cropPalmRect_x, string cropPalmRect_y, string cropPalmRect_w, string cropPalmRect_h, string cropPalmRect_Angle,
            string isFromScanner, string bitmapFullPathFileName)
        {

            try
            {
                // `imagekey` sets only the item's `ImageKey`, which picks its thumbnail from the
                // list view's image list. It is not stored among the subitems.
                ListViewItem newListViewItem = new ListViewItem();
                newListViewItem.ImageKey = imagekey;
                newListViewItem.SubItems.Insert(0, new ListViewItem.ListViewSubItem(newListViewItem, imageName));
                newListViewItem.SubItems.Insert(1, new ListViewItem.ListViewSubItem(newListViewItem, createDate));
                newListViewItem.SubItems.Insert(2, new ListViewItem.ListViewSubItem(newListViewItem, fileName));
                newListViewItem.SubItems.Insert(3, new ListViewItem.ListViewSubItem(newListViewItem, raw_depth));
                newListViewItem.SubItems.Insert(4, new ListViewItem.ListViewSubItem(newListViewItem, raw_pixeltype));
                newListViewItem.SubItems.Insert(5, new ListViewItem.ListViewSubItem(newListViewItem, raw_rowBytes));
                newListViewItem.SubItems.Insert(6, new ListViewItem.ListViewSubItem(newListViewItem, raw_width));
                newListViewItem.SubItems.Insert(7, new ListViewItem.ListViewSubItem(newListViewItem, raw_height));
                newListViewItem.SubItems.Insert(8, new ListViewItem.ListViewSubItem(newListViewItem, raw_xRes));
                newListViewItem.SubItems.Insert(9, new ListViewItem.ListViewSubItem(newListViewItem, raw_yRes));
                newListViewItem.SubItems.Insert(10, new ListViewItem.ListViewSubItem(newListViewItem, ip_brightness));
                newListViewItem.SubItems.Insert(11, new ListViewItem.ListViewSubItem(newListViewItem, ip_contrast));
                newListViewItem.SubItems.Insert(12, new ListViewItem.ListViewSubItem(newListViewItem, ip_smoothing_strength));
                newListViewItem.SubItems.Insert(13, new ListViewItem.ListViewSubItem(newListViewItem, ip_smoothing_preserveDetail));
                // Position 14 is always written as "0", whatever the caller has.
                newListViewItem.SubItems.Insert(14, new ListViewItem.ListViewSubItem(newListViewItem, "0"));  //ip_autocrop_enable
                // When `ip_filter` is null, the default filter from settings is stored as text, so
                // a row built from older data still carries a filter value.
                newListViewItem.SubItems.Insert(15, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter != null ? ip_filter : Properties.Settings.Default.IP_CLOTH_Filter.ToString()));
                newListViewItem.SubItems.Insert(16, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_luminosity_intensity != null  ? ip_filter_luminosity_intensity: Properties.Settings.Default.IP_CLOTH_FilterIntensity.ToString()));
                // Both intensity positions, 16 and 17, fall back to the same
                // `IP_CLOTH_FilterIntensity` setting when their argument is null.
                newListViewItem.SubItems.Insert(17, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_detail_enh_intensity != null ? ip_filter_detail_enh_intensity : Properties.Settings.Default.IP_CLOTH_FilterIntensity.ToString()));
                newListViewItem.SubItems.Insert(18, new ListViewItem.ListViewSubItem(newListViewItem, ip_rotation));

                newListViewItem.SubItems.Insert(19, new ListViewItem.ListViewSubItem(newListViewItem, iccprofilefilename));
                // Position 20 holds `version` after `convertAPsettingversionfromolderversion` has
                // converted it, not the raw argument.
                newListViewItem.SubItems.Insert(20, new ListViewItem.ListViewSubItem(newListViewItem, convertAPsettingversionfromolderversion(version)));

                // Positions 21 to 45 hold a 5×5 grid of custom filter weights in row order. The
                // two digits in each name give row then column, so `weight_23` is row 2, column 3
                // at position 21 + 2×5 + 3 = 34. Each one falls back separately to its own
                // setting.
                newListViewItem.SubItems.Insert(21, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_00 != null ? ip_filter_custom_weight_00 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_00.ToString()));
                newListViewItem.SubItems.Insert(22, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_01 != null ? ip_filter_custom_weight_01 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_01.ToString()));
                newListViewItem.SubItems.Insert(23, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_02 != null ? ip_filter_custom_weight_02 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_02.ToString()));
                newListViewItem.SubItems.Insert(24, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_03 != null ? ip_filter_custom_weight_03 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_03.ToString()));
                newListViewItem.SubItems.Insert(25, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_04 != null ? ip_filter_custom_weight_04 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_04.ToString()));
                newListViewItem.SubItems.Insert(26, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_10 != null ? ip_filter_custom_weight_10 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_10.ToString()));
                newListViewItem.SubItems.Insert(27, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_11 != null ? ip_filter_custom_weight_11 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_11.ToString()));
                newListViewItem.SubItems.Insert(28, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_12 != null ? ip_filter_custom_weight_12 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_12.ToString()));
                newListViewItem.SubItems.Insert(29, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_13 != null ? ip_filter_custom_weight_13 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_13.ToString()));                                     
                newListViewItem.SubItems.Insert(30, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_14 != null ? ip_filter_custom_weight_14 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_14.ToString()));                                     
                newListViewItem.SubItems.Insert(31, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_20 != null ? ip_filter_custom_weight_20 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_20.ToString()));                                     
                newListViewItem.SubItems.Insert(32, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_21 != null ? ip_filter_custom_weight_21 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_21.ToString()));                                     
                newListViewItem.SubItems.Insert(33, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_22 != null ? ip_filter_custom_weight_22 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_22.ToString()));                                     
                newListViewItem.SubItems.Insert(34, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_23 != null ? ip_filter_custom_weight_23 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_23.ToString()));                                     
                newListViewItem.SubItems.Insert(35, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_24 != null ? ip_filter_custom_weight_24 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_24.ToString()));                                     
                newListViewItem.SubItems.Insert(36, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_30 != null ? ip_filter_custom_weight_30 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_30.ToString()));                                     
                newListViewItem.SubItems.Insert(37, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_31 != null ? ip_filter_custom_weight_31 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_31.ToString()));                                     
                newListViewItem.SubItems.Insert(38, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_32 != null ? ip_filter_custom_weight_32 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_32.ToString()));                                     
                newListViewItem.SubItems.Insert(39, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_33 != null ? ip_filter_custom_weight_33 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_33.ToString()));                                     
                newListViewItem.SubItems.Insert(40, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_34 != null ? ip_filter_custom_weight_34 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_34.ToString()));                                     
                newListViewItem.SubItems.Insert(41, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_40 != null ? ip_filter_custom_weight_40 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_40.ToString()));
                newListViewItem.SubItems.Insert(42, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_41 != null ? ip_filter_custom_weight_41 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_41.ToString()));
                newListViewItem.SubItems.Insert(43, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_42 != null ? ip_filter_custom_weight_42 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_42.ToString()));
                newListViewItem.SubItems.Insert(44, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_43 != null ? ip_filter_custom_weight_43 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_43.ToString()));
                newListViewItem.SubItems.Insert(45, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_weight_44 != null ? ip_filter_custom_weight_44 : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Weight_44.ToString()));
                newListViewItem.SubItems.Insert(46, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_input != null    ? ip_filter_custom_input : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Input.ToString()));
                newListViewItem.SubItems.Insert(47, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_scale != null    ? ip_filter_custom_scale : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Scale.ToString()));
                newListViewItem.SubItems.Insert(48, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_custom_offset != null   ? ip_filter_custom_offset : Properties.Settings.Default.IP_CLOTH_Filter_Custom_Offset.ToString()));

                newListViewItem.SubItems.Insert(49, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_usm_mask != null        ? ip_filter_usm_mask : Properties.Settings.Default.IP_CLOTH_Filter_USM_MASK.ToString()));
                newListViewItem.SubItems.Insert(50, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_usm_strength != null      ? ip_filter_usm_strength : Properties.Settings.Default.IP_CLOTH_Filter_USM_STRENGTH.ToString()));
                newListViewItem.SubItems.Insert(51, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_usm_dark != null          ? ip_filter_usm_dark : Properties.Settings.Default.IP_CLOTH_Filter_USM_DARK.ToString()));
                newListViewItem.SubItems.Insert(52, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_usm_threshold != null    ? ip_filter_usm_threshold : Properties.Settings.Default.IP_CLOTH_Filter_USM_THRESHOLD.ToString()));
                newListViewItem.SubItems.Insert(53, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_usm_light != null        ? ip_filter_usm_light : Properties.Settings.Default.IP_CLOTH_Filter_USM_LIGHT.ToString()));

                newListViewItem.SubItems.Insert(54, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_gb_mask != null          ? ip_filter_gb_mask : Properties.Settings.Default.IP_CLOTH_Filter_GB_MASK.ToString()));
                newListViewItem.SubItems.Insert(55, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_gb_strength != null      ? ip_filter_gb_strength : Properties.Settings.Default.IP_CLOTH_Filter_GB_STRENGTH.ToString()));
                newListViewItem.SubItems.Insert(56, new ListViewItem.ListViewSubItem(newListViewItem, ip_filter_gb_threshold != null      ? ip_filter_gb_threshold : Properties.Settings.Default.IP_CLOTH_Filter_GB_THRESHOLD.ToString()));

                // From here to the end (scale, background removal, the two crop rectangles, the
                // scanner flag and the bitmap path), values are stored without any settings
                // fallback.
                newListViewItem.SubItems.Insert(57, new ListViewItem.ListViewSubItem(newListViewItem, scale_value));

                newListViewItem.SubItems.Insert(58, new ListViewItem.ListViewSubItem(newListViewItem, ip_bgRem_enable));
                newListViewItem.SubItems.Insert(59, new ListViewItem.ListViewSubItem(newListViewItem, ip_bgRem_clarity));
                newListViewItem.SubItems.Insert(60, new ListViewItem.ListViewSubItem(newListViewItem, ip_bgRem_strength));
                newListViewItem.SubItems.Insert(61, new ListViewItem.ListViewSubItem(newListViewItem, ip_bgRem_ratio));
                newListViewItem.SubItems.Insert(62, new ListViewItem.ListViewSubItem(newListViewItem, ip_bgRem_color_0));
                newListViewItem.SubItems.Insert(63, new ListViewItem.ListViewSubItem(newListViewItem, ip_bgRem_color_1));
                newListViewItem.SubItems.Insert(64, new ListViewItem.ListViewSubItem(newListViewItem, ip_bgRem_color_2));
                newListViewItem.SubItems.Insert(65, new ListViewItem.ListViewSubItem(newListViewItem, ip_bgRem_color_3));

                newListViewItem.SubItems.Insert(66, new ListViewItem.ListViewSubItem(newListViewItem, cropFingerRect_x));
                newListViewItem.SubItems.Insert(67, new ListViewItem.ListViewSubItem(newListViewItem, cropFingerRect_y));
                newListViewItem.SubItems.Insert(68, new ListViewItem.ListViewSubItem(newListViewItem, cropFingerRect_w));
                newListViewItem.SubItems.Insert(69, new ListViewItem.ListViewSubItem(newListViewItem, cropFingerRect_h));
                newListViewItem.SubItems.Insert(70, new ListViewItem.ListViewSubItem(newListViewItem, cropFingerRect_Angle));

                newListViewItem.SubItems.Insert(71, new ListViewItem.ListViewSubItem(newListViewItem, cropPalmRect_x));
                newListViewItem.SubItems.Insert(72, new ListViewItem.ListViewSubItem(newListViewItem, cropPalmRect_y));
                newListViewItem.SubItems.Insert(73, new ListViewItem.ListViewSubItem(newListViewItem, cropPalmRect_w));
                newListViewItem.SubItems.Insert(74, new ListViewItem.ListViewSubItem(newListViewItem, cropPalmRect_h));
                newListViewItem.SubItems.Insert(75, new ListViewItem.ListViewSubItem(newListViewItem, cropPalmRect_Angle));

                newListViewItem.SubItems.Insert(76, new ListViewItem.ListViewSubItem(newListViewItem, isFromScanner));

                newListViewItem.SubItems.Insert(77, new ListViewItem.ListViewSubItem(newListViewItem, bitmapFullPathFileName));
                return newListViewItem;

            }
            catch (Exception exception)
            {

                // On any failure the user sees the message and the caller gets null instead of a
                // partly built item.
                MessageBox.Show(exception.Message);
                return null;
            }
        }
        /// <summary>
        /// Returns one more than the largest number found in the raw file names directly inside
        /// `currentpath`, or 1 when none qualify. Subfolders are not searched.
        /// </summary>
        private int updatelastIndexofthumbnails(string currentpath, int lastIndexofthumbnails)
        {
            int maximumlastIndexofthumbnails = 0;
            int currentlastIndex = 0;
            string checkfilename = "";
            // `Directory.GetFiles` throws if `currentpath` does not exist, and the exception goes
            // to the caller.
            string[] filePaths = Directory.GetFiles(currentpath);
            foreach (string f in filePaths)
            {
                checkfilename = Path.GetFileName(f);

                // A file counts only if its extension is ".raw" in any letter case and its whole
                // name is exactly 20 characters. That leaves a 16-character stem whose last six
                // characters hold the number.
                if (
                string.Compare(Path.GetExtension(checkfilename), ".raw", true) == 0
                    && checkfilename.Length == 20
                    )
                {
                    // For example, "ABCDEFGHIJ000123.raw" yields "000123", which parses to 123. If
                    // those six characters are not a number, `Convert.ToInt32` throws and the scan
                    // stops there.
                    currentlastIndex = Convert.ToInt32(checkfilename.Substring(10, 6));
                    if (maximumlastIndexofthumbnails < currentlastIndex)
                    {
                        maximumlastIndexofthumbnails = currentlastIndex;

                    }
                }


            }
            // If 123 is the largest number found, 124 is returned. With no matching file the
            // maximum stays 0 and the result is 1.
            maximumlastIndexofthumbnails = maximumlastIndexofthumbnails + 1;

            return maximumlastIndexofthumbnails;
        }

        /// <summary>
        /// Only a six-character key gets the date text put in front of it. Any other key is
        /// returned unchanged.
        /// </summary>
        private string convertImageKey(string key,string date)
        {
            // For example, key "000123" with date "D" gives "D000123", while a key of seven or
            // more characters comes back untouched.
            if (key.Length == 6)
                return date + key;
            return key;
        }

 
        private void openFileDialog_HelpRequest(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Imports image files picked in a multi-select dialog into the current storage folder, one
        /// at a time through `ImportImage`, while showing progress in `douProgress`. The form stays
        /// disabled until every path below, including the error path, has turned it back on.
        /// </summary>
        private void importBtn_Click(object sender, EventArgs e)
        {
            Log.Write("importButton_Click Start");
            string oldCD = null;
            OpenFileDialog openFileDialog = null;
            try
            {
                // Disabling the whole form blocks other clicks while the dialog and the import
                // run. Every exit from this method has to undo this and the wait cursor.
                this.Enabled = false;
                this.Cursor = Cursors.WaitCursor;

                // With no current storage folder there is nowhere to import to. The method
                // restores the form and returns before any dialog opens.
                if (string.IsNullOrEmpty(directoryBucket.currentPath))
                {
                    MessageBox.Show(MDLocalize.GetString("Msg_NoDirectorySelected"), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Enabled = true;
                    this.Cursor = Cursors.Default;
                    return;
                }
                // The working directory is saved because an open-file dialog can change it. It is
                // put back after the dialog, both on success and in the catch block.
                oldCD = System.IO.Directory.GetCurrentDirectory();
                openFileDialog = new OpenFileDialog()
                {
                    ShowHelp = true,
                    Multiselect = true,
                    Filter = "Images (*.TIF; *.JPG; *.JPEG; *.BMP)| *.TIF; *.JPG; *.JPEG;*.BMP"
                };
                openFileDialog.HelpRequest += new EventHandler(openFileDialog_HelpRequest);
                // An empty saved start folder is replaced by the location that `settingForm`
                // reports. That value is then kept in settings.
                if (Properties.Settings.Default.OPEN_Directory == "")
                {
                    Properties.Settings.Default.OPEN_Directory = settingForm.GetCurrentSelectLocationPath();
                }
                openFileDialog.InitialDirectory = Properties.Settings.Default.OPEN_Directory;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    Log.Write("import Process Start");
                    // Only an Escape pressed during this import stops it.
                    isEscapePress = false;
                    // The next import starts in the folder of the first chosen file. All selected
                    // files come from one folder in this dialog, so the first path is enough.
                    Properties.Settings.Default.OPEN_Directory = Path.GetDirectoryName(openFileDialog.FileNames[0]);
                    douProgress.Show();
                    douProgress.SetTotalProgressValue(0);
                    // The progress window counts files: total and bar maximum both equal the
                    // number of selected files, starting from zero.
                    douProgress.SetScanCount(0, openFileDialog.FileNames.Length);
                    douProgress.SetProgressTotalBarMaximum(openFileDialog.FileNames.Length);
                    douProgress.SetDescription("");
                    douProgress.SetPartProgressValue(0);
                    int count = 0;
                    foreach (string filename in openFileDialog.FileNames)
                    {

                        // `count` is passed by reference so `ImportImage` can advance it across
                        // calls. The loop stops at the first file for which `ImportImage` returns
                        // false, and later files are skipped.
                        if (ImportImage(ref count, filename, openFileDialog.FileNames.Length, douProgress) == false)
                            break;
                    }
                  
                    douProgress.Hide();
                    Log.Write("import Process End");
                }
                // The dialog is disposed here and the field set to null, so the catch block does
                // not dispose it again.
                openFileDialog.Dispose();
                openFileDialog = null;

                // Restoring the saved working directory happens whether or not the user pressed
                // OK.
                System.IO.Directory.SetCurrentDirectory(oldCD);
                this.Enabled = true;
                this.Cursor = Cursors.Default;
                isEscapePress = false;
                // A forced collection followed by waiting for finalizers runs after each import,
                // on both the normal and the error path.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            catch (Exception ex)
            {
                // The dialog and the working directory are given back on this path too.
                if (openFileDialog != null)
                    openFileDialog.Dispose();
                if (oldCD != null)
                    System.IO.Directory.SetCurrentDirectory(oldCD);
                douProgress.Hide();
                // A temporary maximized, topmost form is used as the message box owner so the
                // error shows above other windows. The `using` block disposes that form once the
                // box is closed.
                using (Form owner = new Form() { WindowState = FormWindowState.Maximized, TopMost = true })
                    MessageBox.Show(owner, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Enabled = true;
                this.Cursor = Cursors.Default;
                isEscapePress = false;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }

           
            
            
            // The main form is raised after either outcome, since the dialog and progress window
            // may have left it behind other windows.
            this.BringToFront();
            Log.Write("importButton_Click End");
            
        }

        /// <summary>
        /// Restores `directoryBucket` from the saved file. If no usable folder list comes back, it
        /// creates the default storage folder and makes it the only and current entry.
        /// </summary>
        private void LoadDirectory()
        {
            Log.Write("LoadDirectory Start");

            Stream openFileStream = null;
            try
            {
                // The saved list is the file `Torviza\MiFP_Directory.dat` in the roaming
                // application-data folder. Its parent `Torviza` folder is created first if it is
                // missing, and `SaveDirectory` writes to the same path.
                string fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Torviza\\MiFP_Directory.dat";
                string path = System.IO.Path.GetDirectoryName(fileName);
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch
                    {
                        Log.Write("LoadDirectory : Create directory fail");
                        MessageBox.Show(MDLocalize.GetString("Msg_FailCreateDirectory") + "   " + path,
                            MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                        // Without that folder the list could never be saved, so the whole process
                        // exits here with code 0 after telling the user.
                        System.Environment.Exit(0);
                    }
                }
                // A missing file is only logged. `directoryBucket` keeps whatever it already held,
                // and the null-list check below supplies the default.
                if (File.Exists(fileName) == false)
                {
                    Log.Write(string.Format("LoadDirectory : {0} not exist.", fileName));
                }
                else
                {
                    // The file holds one binary-serialized `DirectoryBucket`, which replaces the
                    // current object in full, `currentPath` included. A read or format error lands
                    // in the catch block, which only logs it, and the method then carries on.
                    openFileStream = File.Open(fileName, System.IO.FileMode.Open);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    directoryBucket = (DirectoryBucket)formatter.Deserialize(openFileStream);
                    openFileStream.Close();
                }
            }
            catch (Exception ex)
            {
                if (openFileStream != null)
                {
                    openFileStream.Close();
                }
                Log.Write(string.Format("LoadDirectory : {0}", ex.Message));
            }
            // This runs when there was no file, the file could not be read, or the saved bucket
            // had no list. A list that exists but is empty is kept as it is, and no default is
            // added.
            if (directoryBucket.list == null)
            {
                directoryBucket.list = new ArrayList();
                string fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Torviza\\MiFP\\";
                // GetDirectoryName of a path ending in a separator drops only the trailing
                // separator. "...\Torviza\MiFP\" becomes "...\Torviza\MiFP", which is then the
                // storage folder itself.
                string path = System.IO.Path.GetDirectoryName(fileName);
                if (!Directory.Exists(path))
                {
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch
                    {
                        Log.Write("LoadDirectory End : Create directory fail");
                        MessageBox.Show(MDLocalize.GetString("Msg_FailCreateDirectory") + "   " + path,
                           MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);

                        // The list has already been set to an empty `ArrayList`, so after this
                        // early return it is no longer null, while `currentPath` keeps its
                        // previous value.
                        return;
                    }
                }

                
                // The default folder becomes both the single entry and the current path, so an
                // import has a target right after first start.
                directoryBucket.list.Add(path);
                directoryBucket.currentPath = path;
            }
          
            Log.Write("LoadDirectory End");
        }

        /// <summary>
        /// Overwrites the saved list file with the whole current `directoryBucket`. It has no catch
        /// of its own, so exceptions reach the caller. That happens, for example, if the `Torviza`
        /// folder that `LoadDirectory` creates is missing.
        /// </summary>
        private void SaveDirectory()
        {
            Log.Write("SaveDirectory Start");
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Torviza\\MiFP_Directory.dat";
            // `File.Create` truncates an existing file, so the old contents are lost even if
            // serialization then fails.
            Stream openFileStream = File.Create(fileName);
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Serialize(openFileStream, directoryBucket);
            openFileStream.Close();
            Log.Write("SaveDirectory End");
        }

        /// <summary>
        /// Fills `directorylistView` with one entry per saved folder, adds a 32×32 icon per folder
        /// to both image lists, and selects the entry that matches `currentPath`.
        /// </summary>
        private void InitDirectorylistView()
        {
            Log.Write("InitDirectorylistView Start");
            // Both image lists use the same 32×32, 32-bit format, and each folder's image goes
            // into both under the same key. Either view mode therefore finds the same icon.
            directoryLargeImageList = new ImageList();
            directoryLargeImageList.ImageSize = new Size(32, 32);
            directoryLargeImageList.ColorDepth = ColorDepth.Depth32Bit;
            directorySmallImageList = new ImageList();
            directorySmallImageList.ImageSize = new Size(32, 32);
            directorySmallImageList.ColorDepth = ColorDepth.Depth32Bit;

            directorylistView.View = View.List;
            directorylistView.LargeImageList = directoryLargeImageList;
            directorylistView.SmallImageList = directorySmallImageList;
            directorylistView.Sorting = SortOrder.None;
            if (directoryBucket.list != null)
            {
                foreach (string path in directoryBucket.list)
                {
                    // An item's display text is only the last folder name, so two folders with the
                    // same name look alike. The full path is kept in `Name`, `ImageKey` and
                    // `ToolTipText`.
                    DirectoryInfo directoryInfo = new DirectoryInfo(path);
                    ListViewItem item = new ListViewItem();
                    item.Text = directoryInfo.Name;
                    // `ImageKey` holds the full path. `dirDeleteBtn_Click` reads it back as the
                    // folder to remove from the list and, if chosen, to delete.
                    item.ImageKey = item.Name = item.ToolTipText = path;
                    directorylistView.Items.Add(item);

                    // The shell icon is copied into a bitmap and the `Icon` disposed at once,
                    // since the image list keeps only the bitmap.
                    Icon icon = GetIcon.GetIconEx(path, true, false);
                    Image image = null;
                    if (icon != null)
                    {
                        image = icon.ToBitmap();
                        icon.Dispose();
                    }
                    else
                    {
                        // If no icon can be had, a blank 32×32 bitmap keeps the image lists the
                        // same length as the item list.
                        image = new Bitmap(32, 32);
                    }
                    // The image is added right after its item, keeping item index and image index
                    // equal. `dirDeleteBtn_Click` removes images by `item.Index` and depends on
                    // this.
                    directoryLargeImageList.Images.Add(path, image);
                    directorySmallImageList.Images.Add(path, image);

                    // The match is exact text comparison of full paths. The just-added last item
                    // is selected when its path equals `currentPath`.
                    if (directoryBucket.currentPath.CompareTo(path) == 0)
                    {
                        directorylistView.Items[directorylistView.Items.Count - 1].Selected = true;
                    }
                }
            }
            Log.Write("InitDirectorylistView End");
        }

        /// <summary>
        /// Removes the selected folders from the saved list and, when the removal method is 1,
        /// deletes their files and the folder itself. The confirmation dialog can be turned off in
        /// settings, in which case the saved method is used without asking.
        /// </summary>
        private void dirDeleteBtn_Click(object sender, EventArgs e)
        {
            Log.Write("dirDeleteBtn_Click Start");

            if (directorylistView.SelectedItems.Count == 0)
            {
                Log.Write("dirDeleteBtn_Click End");
                return;
            }

            this.Cursor = Cursors.WaitCursor;

            try
            {
                DirectoryRemoveInquire dirRemoveInquire = null;

                DialogResult dialogResult = DialogResult.OK;
                // Whether to ask and which removal method to use both come from settings. When no
                // dialog is shown, `dialogResult` stays OK and the stored method applies.
                bool showDialog = Properties.Settings.Default.DIRECTORY_Remove_ShowDialog;
                ushort RMethod = Properties.Settings.Default.DIRECTORY_Remove_Method;

                if (showDialog == true)
                {
                    dirRemoveInquire = new DirectoryRemoveInquire(RMethod);
                    dialogResult = dirRemoveInquire.ShowDialog();
                }


                // Cancelling the dialog leaves both the list and the settings unchanged.
                if (dialogResult == DialogResult.OK)
                {
                    // The dialog's choices are written back to settings only after OK. Later
                    // removals then follow the user's last answer, including a choice not to ask
                    // again.
                    Properties.Settings.Default.DIRECTORY_Remove_ShowDialog = (dirRemoveInquire != null) ? dirRemoveInquire.IsShowDialog() : showDialog;
                    Properties.Settings.Default.DIRECTORY_Remove_Method = (dirRemoveInquire != null) ? dirRemoveInquire.GetRemoveMethod() : RMethod;

                    bool fileInUsed;
                    foreach (ListViewItem item in directorylistView.Items)
                    {
                        if (item.Selected)
                        {
                            // The list-view item is removed only while the image list is
                            // non-empty. The folder is still removed from `directoryBucket` below
                            // either way.
                            if (directorylistView.Items.Count > 0 && directoryLargeImageList.Images.Count > 0)
                            {
                                item.Selected = false;
                                // The image entries are removed at `item.Index` before the item
                                // itself leaves the view, since the index is no longer valid once
                                // it is removed. This keeps the remaining items and images at
                                // matching positions.
                                directoryLargeImageList.Images.RemoveAt(item.Index);
                                directorySmallImageList.Images.RemoveAt(item.Index);
                                directorylistView.Items.Remove(item);
                                directorylistView.Update();
                            }

                            // The bucket is saved again for each removed folder. The file then
                            // matches the list even if a later step in the loop throws.
                            directoryBucket.list.Remove(item.ImageKey);
                            SaveDirectory();

                            // Method 1 also deletes from disk. Every other method value only drops
                            // the folder from the list and leaves its files in place.
                            if (Properties.Settings.Default.DIRECTORY_Remove_Method == 1)
                            {
                                fileInUsed = false;
                                // Only files directly inside the folder are checked and deleted
                                // one by one. Files in subfolders are left to the recursive folder
                                // delete below.
                                string[] filePaths = Directory.GetFiles(item.ImageKey);
                                foreach (string filename in filePaths)
                                {
                                    // A locked file is kept and reported to the user, and the loop
                                    // goes on with the remaining files.
                                    if (MDUtilities.IsFileLocked(new FileInfo(filename)))
                                    {
                                        fileInUsed = true;
                                        MessageBox.Show(this, string.Format(MDLocalize.GetString("Msg_FileInUsed"), filename), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                    }
                                    else
                                        File.Delete(filename);
                                }
                                // The folder is deleted recursively only when no file was locked.
                                // Otherwise the folder and the locked files stay on disk, even
                                // though they are already off the list.
                                if (fileInUsed == false)
                                    Directory.Delete(item.ImageKey,true);
                            }

                        }
                    }
                    // After the removals, the last remaining item is selected so the view always
                    // has a selection while any folder is left.
                    directorylistView.SelectedItems.Clear();
                    if (directorylistView.Items.Count > 0)
                    {
                        directorylistView.Items[directorylistView.Items.Count - 1].Selected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a failed delete or save, stops the remaining removals.
                // Folders handled before it stay removed and saved.
                MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Log.Write(string.Format("dirDeleteBtn_Click : {0}", ex.Message));

            }
            this.Cursor = Cursors.Default;
            Log.Write("dirDeleteBtn_Click End");
        }
        #endregion
    }
}
