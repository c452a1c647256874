/*
 * Keeps the thumbnail list, the selection, the print type and the four scan presets of the main
 * window. The list is rebuilt from the folder's binary settings file, where each entry adds a list
 * item, its full image and its thumbnail in the same order, and numbering is carried on after the
 * highest raw file present; closing the form saves settings, folder and application settings
 * before the TWAIN session closes. The presets come from a binary file under the user's
 * application data folder and fall back to four defaults; the check boxes select one and only
 * change their pictures to show checked, pressed and released states.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace zeus
{
    public partial class MainForm : Form
    {
        #region Thumbnails and their settings file
        /// <summary>
        /// Sets up the large-icon view with a square 32-bit image list, an empty list of full
        /// images and the date prefix for scan file names.
        /// </summary>
        private void InitThumbnailView()
        {
            Log.Write("InitThumbnailView Start");
            thumbnailImageList = new ImageList();
            thumbnailImageList.ImageSize = new Size(thumbNailSize, thumbNailSize);
            thumbnailImageList.ColorDepth = ColorDepth.Depth32Bit;
            thumbnailView.LargeImageList = thumbnailImageList;
            thumbnailView.View = View.LargeIcon;
            original_thumbnailArrayList = new ArrayList();
            // The invariant culture keeps the prefix in the same yyyy-MM-dd form whatever the
            // system locale.
            todayDate = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            Log.Write("InitThumbnailView End");
        }

        /// <summary>
        /// Rebuilds the thumbnail list from the settings file ("mifp") that SaveSettings writes in
        /// the storage folder; a folder without it gives an empty list.
        /// </summary>
        private void LoadSettings(string filepath)
        {
            Log.Write("LoadSettings Start");
            // Everything from the previous folder is dropped first, and numbering restarts at 1
            // until the file or the folder raises it.
            thumbnailView.SelectedItems.Clear();
            thumbnailView.Items.Clear();
            thumbnailImageList.Images.Clear();
            original_thumbnailArrayList.Clear();
            lastIndexofthumbnails = 1;

            string settingfilename = Path.Combine(filepath, "mifp");
            if (File.Exists(settingfilename))
            {
                try
                {
                    ThumbnailSettings settingsfileproperties;
                    using (Stream stream = File.OpenRead(settingfilename))
                    {
                        // The whole file is deserialized with BinaryFormatter; an unreadable file
                        // lands in the catch below.
                        settingsfileproperties = (ThumbnailSettings)new BinaryFormatter().Deserialize(stream);
                    }
                    foreach (ThumbnailBucket tmbnailbucket in settingsfileproperties)
                    {
                        // Each bucket overwrites the index, so the last bucket's value is kept.
                        lastIndexofthumbnails = tmbnailbucket.lastIndexofthumbnails;
                        foreach (ThumbnailProperties p in tmbnailbucket.thumbnails)
                        {
                            // The image key ties the list item to its thumbnail in the image list.
                            string imagekey = convertImageKey(p.imageName, p.createDate);
                            ListViewItem item = NewListViewItem(imagekey, p.version, p.imageName, p.createDate, p.fileName,
                                p.raw_depth, p.raw_pixeltype, p.raw_rowBytes, p.raw_width, p.raw_height, p.raw_xRes, p.raw_yRes,
                                p.ip_brightness, p.ip_contrast, p.ip_smoothing_strength, p.ip_smoothing_preserveDetail,
                                convertFilterIDfromolderversion(p.version, int.Parse(p.ip_filter)).ToString(),
                                p.ip_filter_luminosity_intensity, p.ip_filter_detail_enh_intensity, p.ip_rotation, p.iccprofilefilename,
                                p.ip_filter_custom.weight_00, p.ip_filter_custom.weight_01, p.ip_filter_custom.weight_02, p.ip_filter_custom.weight_03, p.ip_filter_custom.weight_04,
                                p.ip_filter_custom.weight_10, p.ip_filter_custom.weight_11, p.ip_filter_custom.weight_12, p.ip_filter_custom.weight_13, p.ip_filter_custom.weight_14,
                                p.ip_filter_custom.weight_20, p.ip_filter_custom.weight_21, p.ip_filter_custom.weight_22, p.ip_filter_custom.weight_23, p.ip_filter_custom.weight_24,
                                p.ip_filter_custom.weight_30, p.ip_filter_custom.weight_31, p.ip_filter_custom.weight_32, p.ip_filter_custom.weight_33, p.ip_filter_custom.weight_34,
                                p.ip_filter_custom.weight_40, p.ip_filter_custom.weight_41, p.ip_filter_custom.weight_42, p.ip_filter_custom.weight_43, p.ip_filter_custom.weight_44,
                                p.ip_filter_custom.intput, p.ip_filter_custom.scale, p.ip_filter_custom.offset,
                                p.ip_filter_usm.mask, p.ip_filter_usm.strength, p.ip_filter_usm.dark, p.ip_filter_usm.threshold, p.ip_filter_usm.light,
                                p.ip_filter_gb.mask, p.ip_filter_gb.strength, p.ip_filter_gb.threshold, p.scale_value,
                                p.ip_bgRem.enable, p.ip_bgRem.clarity, p.ip_bgRem.Aggressiveness, p.ip_bgRem.stInfoBgColor.Ratio,
                                p.ip_bgRem.stInfoBgColor.Color[0], p.ip_bgRem.stInfoBgColor.Color[1], p.ip_bgRem.stInfoBgColor.Color[2], p.ip_bgRem.stInfoBgColor.Color[3],
                                p.crop_finger_frame.X, p.crop_finger_frame.Y, p.crop_finger_frame.W, p.crop_finger_frame.H, p.crop_finger_frame_rotateAngle,
                                p.crop_palm_frame.X, p.crop_palm_frame.Y, p.crop_palm_frame.W, p.crop_palm_frame.H, p.crop_palm_frame_rotateAngle,
                                p.isFromScanner, p.bitmapFullPathFileName);
                            // The full image, the thumbnail and the item are added in the same
                            // order, so one position refers to the same picture in all three.
                            original_thumbnailArrayList.Add(p.image);
                            // The thumbnail is drawn from the full image with the stored raw size
                            // and rotation, framed in the border colour.
                            thumbnailImageList.Images.Add(imagekey, GetThumbNail((Bitmap)p.image, thumbNailSize, thumbNailSize, thumbBorderColor, int.Parse(p.raw_width), int.Parse(p.raw_height), int.Parse(p.ip_rotation)));
                            thumbnailView.Items.Add(item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure part way keeps the entries added so far and the index they set.
                    Log.Write(string.Format("LoadSettings : {0}", ex.Message));
                }
            }

            // Numbering goes on after the highest raw file the folder holds.
            lastIndexofthumbnails = Math.Max(lastIndexofthumbnails, updatelastIndexofthumbnails(filepath, lastIndexofthumbnails));
            // The view is refreshed with whatever was loaded, an empty list included.
            UpdateThumbnailView();
            Log.Write("LoadSettings End");
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Log.Write("MainForm_FormClosing Start");
            try
            {
                // The thumbnail settings are saved only when a folder is open.
                if (!string.IsNullOrEmpty(directoryBucket.currentPath))
                {
                    SaveSettings(directoryBucket.currentPath);
                }
                SaveDirectory();
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                // A failure to save is logged and the form still closes.
                Log.Write(string.Format("MainForm_FormClosing : {0}", ex.Message));
            }

            // The TWAIN session is closed after the settings, whether saving worked or not.
            if (_twain != null)
            {
                _twain.Close();
            }
            Log.Write("MainForm_FormClosing End");
        }
        #endregion

        #region Navigation and view
        private void prevBtn_Click(object sender, EventArgs e)
        {
            SelectThumbnail(-1);
        }

        private void nextBtn_Click(object sender, EventArgs e)
        {
            SelectThumbnail(1);
        }

        /// <summary>
        /// Selects the thumbnail step places from the selected one; nothing past either end.
        /// </summary>
        private void SelectThumbnail(int step)
        {
            // With nothing selected the start is -1, so step 1 selects the first item and step -1
            // does nothing.
            int index = (thumbnailView.SelectedIndices.Count > 0 ? thumbnailView.SelectedIndices[0] : -1) + step;
            if (index < 0 || index >= thumbnailView.Items.Count)
            {
                return;
            }
            // The old selection is cleared first so only the new item is selected, and it is
            // scrolled into view.
            thumbnailView.SelectedItems.Clear();
            thumbnailView.Items[index].Selected = true;
            thumbnailView.Items[index].EnsureVisible();
        }

        private void fingerradioBtn_CheckedChanged(object sender, EventArgs e)
        {
            if (fingerradioBtn.Checked)
            {
                Properties.Settings.Default.PRINT_TYPE = (int)PRINTTYPE.FINGER;
                // Calling the selection handler with null arguments redraws the selected image
                // with the frame of the new print type.
                thumbnailView_ItemSelectionChanged(thumbnailView, null);
            }
        }

        private void palmradioBtn_CheckedChanged(object sender, EventArgs e)
        {
            if (palmradioBtn.Checked)
            {
                Properties.Settings.Default.PRINT_TYPE = (int)PRINTTYPE.PALM;
                thumbnailView_ItemSelectionChanged(thumbnailView, null);
            }
        }

        private void settingBtn_Click(object sender, EventArgs e)
        {
            Log.Write("settingBtn_Click Start");
            settingForm.ShowDialog(this);
            Log.Write("settingBtn_Click End");
        }

        private void helpBtn_Click(object sender, EventArgs e)
        {
            Log.Write("helpBtn_Click Start");
            buttonHelp_Click();
            Log.Write("helpBtn_Click End");
        }
        #endregion

        #region Presets
        private static string PresetFileName
        {
            // One preset file per user, in a subfolder of the roaming application data folder.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Torviza", "MiFP_Preset.dat"); }
        }

        /// <summary>
        /// Reads the presets M1-M4; four defaults where none are stored.
        /// </summary>
        private void LoadPresetSettings()
        {
            Log.Write("LoadPresetSettings Start");
            presetList.Clear();
            try
            {
                // With no file the list stays empty and the defaults below fill it.
                if (File.Exists(PresetFileName))
                {
                    using (Stream stream = File.OpenRead(PresetFileName))
                    {
                        PresetBucket presetBucket = (PresetBucket)new BinaryFormatter().Deserialize(stream);
                        foreach (PresetProperties preset in presetBucket.settings)
                        {
                            presetList.Add(preset);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(string.Format("LoadPresetSettings : {0}", ex.Message));
                // An unreadable file is treated as no presets at all, not as part of one.
                presetList.Clear();
            }

            // Any count other than four, zero included, is replaced by the four defaults.
            if (presetList.Count != 4)
            {
                presetList.Clear();
                // M1 and M3 measure the exposure, M2 and M4 keep the scanner's; M1 and M2 use the back lamp.
                for (ushort i = 0; i < 4; i++)
                {
                    PresetProperties preset = new PresetProperties();
                    // i / 2 gives lamp status 0 for the first two presets and 1 for the last two;
                    // i % 2 turns auto exposure on for the first and third.
                    preset.lampStatus = (ushort)(i / 2);
                    preset.autoExposure = (ushort)(i % 2 == 0 ? 1 : 0);
                    preset.manualExposureTime = 1.0f;
                    preset.autoExposureTime = 1.0f;
                    preset.cReserved = new byte[256];
                    presetList.Add(preset);
                }
            }
            Log.Write("LoadPresetSettings End");
        }

        public void SavePresetSettings()
        {
            Log.Write("SavePresetSettings Start");
            PresetBucket presetBucket = new PresetBucket();
            // The bucket holds a copy of the list, and File.Create below replaces any earlier
            // file.
            presetBucket.settings = new ArrayList(presetList);
            // The folder is created first, since it does not exist on a first save.
            Directory.CreateDirectory(Path.GetDirectoryName(PresetFileName));
            using (Stream stream = File.Create(PresetFileName))
            {
                new BinaryFormatter().Serialize(stream, presetBucket);
            }
            Log.Write("SavePresetSettings End");
        }

        /// <summary>
        /// The preset of that index becomes the current one; the others are unchecked.
        /// </summary>
        private void SelectPreset(int index)
        {
            // The index is stored in the application settings, which the form saves when it
            // closes.
            Properties.Settings.Default.MAIN_Curr_PresetSettingIndex = index;
            CheckBox[] boxes = { model1chkBox, model2chkBox, model3chkBox, model4chkBox };
            for (int i = 0; i < boxes.Length; i++)
            {
                // Setting Checked raises each box's CheckedChanged, which swaps its picture.
                boxes[i].Checked = i == index;
            }
        }

        /// <summary>
        /// Each box's click selects its own preset, 0 to 3.
        /// </summary>
        private void model1chkBox_Click(object sender, EventArgs e) { SelectPreset(0); }

        private void model2chkBox_Click(object sender, EventArgs e) { SelectPreset(1); }

        private void model3chkBox_Click(object sender, EventArgs e) { SelectPreset(2); }

        private void model4chkBox_Click(object sender, EventArgs e) { SelectPreset(3); }

        private void model1chkBox_CheckedChanged(object sender, EventArgs e)
        {
            // The pressed picture marks the checked preset, the plain one the others.
            this.model1chkBox.BackgroundImage = this.model1chkBox.Checked ? global::zeus.Properties.Resources.M1_down : global::zeus.Properties.Resources.M1;
        }

        private void model1chkBox_MouseDown(object sender, MouseEventArgs e)
        {
            // The pressed picture shows while the button is held, whether or not it is checked.
            this.model1chkBox.BackgroundImage = global::zeus.Properties.Resources.M1_down;
        }

        private void model1chkBox_MouseLeave(object sender, EventArgs e)
        {
            // Leaving or releasing goes back to the picture for the checked state.
            model1chkBox_CheckedChanged(sender, e);
        }

        private void model1chkBox_MouseUp(object sender, MouseEventArgs e)
        {
            model1chkBox_CheckedChanged(sender, e);
        }

        private void model2chkBox_CheckedChanged(object sender, EventArgs e)
        {
            this.model2chkBox.BackgroundImage = this.model2chkBox.Checked ? global::zeus.Properties.Resources.M2_down : global::zeus.Properties.Resources.M2;
        }

        private void model2chkBox_MouseDown(object sender, MouseEventArgs e)
        {
            this.model2chkBox.BackgroundImage = global::zeus.Properties.Resources.M2_down;
        }

        private void model2chkBox_MouseLeave(object sender, EventArgs e)
        {
            model2chkBox_CheckedChanged(sender, e);
        }

        private void model2chkBox_MouseUp(object sender, MouseEventArgs e)
        {
            model2chkBox_CheckedChanged(sender, e);
        }

        private void model3chkBox_CheckedChanged(object sender, EventArgs e)
        {
            this.model3chkBox.BackgroundImage = this.model3chkBox.Checked ? global::zeus.Properties.Resources.M3_down : global::zeus.Properties.Resources.M3;
        }

        private void model3chkBox_MouseDown(object sender, MouseEventArgs e)
        {
            this.model3chkBox.BackgroundImage = global::zeus.Properties.Resources.M3_down;
        }

        /// <summary>
        /// The scan and clip buttons show the pressed picture while held and the plain one on
        /// release or leave.
        /// </summary>
        private void scanBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.scanBtn.BackgroundImage = global::zeus.Properties.Resources.Scan_down;
        }

        private void scanBtn_MouseLeave(object sender, EventArgs e)
        {
            this.scanBtn.BackgroundImage = global::zeus.Properties.Resources.Scan;
        }

        private void scanBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.scanBtn.BackgroundImage = global::zeus.Properties.Resources.Scan;
        }

        private void clipBtn_MouseDown(object sender, MouseEventArgs e)
        {
            this.clipBtn.BackgroundImage = global::zeus.Properties.Resources.Clip_down;
        }

        private void clipBtn_MouseLeave(object sender, EventArgs e)
        {
            this.clipBtn.BackgroundImage = global::zeus.Properties.Resources.Clip;
        }

        private void clipBtn_MouseUp(object sender, MouseEventArgs e)
        {
            this.clipBtn.BackgroundImage = global::zeus.Properties.Resources.Clip;
        }
        #endregion
    }
}
