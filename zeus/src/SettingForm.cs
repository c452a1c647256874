/*
 * Loads the owner's save location and first four presets into the dialog each time it becomes
 * visible, and writes them back only when OK finds the location writable. Row i of the four
 * control arrays edits PresetList[i]; rows past the list's count are neither filled nor read. OK
 * saves the location first, then gives the owner an edited copy of its presets and has it save
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// Edits what a scan reads: the save location of the scanned bitmaps and their .dat files, and
    /// the presets M1-M4 (lamp, auto or manual exposure). OK stores them, Cancel drops them.
    /// </summary>
    public partial class SettingForm : Form
    {
        private readonly MainForm owner;

        public SettingForm(MainForm owner)
        {
            this.owner = owner;
            InitializeComponent();
            this.Text = MDLocalize.GetString("Setting_Title");
            this.saveLocationLabel.Text = MDLocalize.GetString("Setting_SaveLocation");
            this.browseButton.Text = MDLocalize.GetString("Setting_Browse");
            this.lampHeaderLabel.Text = MDLocalize.GetString("Setting_Lamp");
            this.autoHeaderLabel.Text = MDLocalize.GetString("Setting_AutoExposure");
            this.manualHeaderLabel.Text = MDLocalize.GetString("Setting_ManualExposure");
            this.cancelButton.Text = MDLocalize.GetString("Button_Cancel");
            // Item order fixes the stored lampStatus: index 0 is back, index 1 is side, and
            // okButton_Click stores SelectedIndex as it is.
            foreach (ComboBox lamp in lampComboBoxes)
            {
                lamp.Items.Add(MDLocalize.GetString("Setting_LampBack"));
                lamp.Items.Add(MDLocalize.GetString("Setting_LampSide"));
            }
        }

        /// <summary>
        /// The folder scanned bitmaps go to; by default a folder under the user's Pictures.
        /// </summary>
        public string GetCurrentSelectLocationPath()
        {
            string location = Properties.Settings.Default.SETTING_SaveLocation;
            // An empty stored value means no folder was chosen yet; the default built here is
            // neither saved nor created by this method.
            if (string.IsNullOrEmpty(location))
            {
                string pictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                if (string.IsNullOrEmpty(pictures))
                {
                    pictures = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                // The default folder is named after MDUtilities.APName, inside Pictures, or inside
                // Documents when Pictures has no path.
                location = Path.Combine(pictures, MDUtilities.APName);
            }
            return location;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Hiding also raises this event; only showing reloads, so each opening discards edits
            // left behind by a cancelled visit.
            if (!this.Visible)
            {
                return;
            }
            this.saveLocationTextBox.Text = GetCurrentSelectLocationPath();
            for (int i = 0; i < lampComboBoxes.Length && i < owner.PresetList.Count; i++)
            {
                PresetProperties preset = owner.PresetList[i];
                // Any lampStatus other than 1 shows as back (index 0).
                lampComboBoxes[i].SelectedIndex = preset.lampStatus == 1 ? 1 : 0;
                autoCheckBoxes[i].Checked = preset.autoExposure == 1;
                // Clamped because NumericUpDown.Value throws outside Minimum and Maximum: a stored
                // 12.5 shows as 10 and 0 shows as 0.1, and OK then stores the clamped value.
                manualUpDowns[i].Value = Math.Max(manualUpDowns[i].Minimum, Math.Min(manualUpDowns[i].Maximum, (decimal)preset.manualExposureTime));
            }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            using (CenterDialog centerDialog = new CenterDialog(this))
            {
                folderBrowserDialog.Description = MDLocalize.GetString("LocationBrowser_SetPath");
                folderBrowserDialog.SelectedPath = this.saveLocationTextBox.Text;
                if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.saveLocationTextBox.Text = folderBrowserDialog.SelectedPath;
                }
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Log.Write("SettingForm okButton_Click Start");
            // A blank entry becomes an empty string, which CreateDirectory rejects with an
            // exception, so it ends as not writable.
            string location = this.saveLocationTextBox.Text.Trim();
            bool writable = false;
            try
            {
                Directory.CreateDirectory(location);
                writable = MDUtilities.IsDirectoryWritable(location, false);
            }
            catch (Exception ex)
            {
                Log.Write(string.Format("SettingForm okButton_Click : {0}", ex.Message));
            }
            if (!writable)
            {
                MessageBox.Show(this, string.Format(MDLocalize.GetString("Msg_ChangeSaveLocation"), MDUtilities.APName), MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Log.Write("SettingForm okButton_Click End : the save location is not writable");
                // Returning without setting DialogResult keeps the dialog open for another folder;
                // nothing has been saved yet.
                return;
            }

            Properties.Settings.Default.SETTING_SaveLocation = location;
            // Saved before the presets, so the location stays stored even if saving the presets
            // fails afterwards.
            Properties.Settings.Default.Save();

            // Edits a copy and then assigns the whole list to PresetList, so the owner receives
            // one assignment rather than row-by-row changes.
            List<PresetProperties> presets = new List<PresetProperties>(owner.PresetList);
            for (int i = 0; i < lampComboBoxes.Length && i < presets.Count; i++)
            {
                PresetProperties preset = presets[i];
                preset.lampStatus = (ushort)lampComboBoxes[i].SelectedIndex;
                preset.autoExposure = (ushort)(autoCheckBoxes[i].Checked ? 1 : 0);
                preset.manualExposureTime = (float)manualUpDowns[i].Value;
                // Needed if PresetProperties is a value type: the local is then a copy, and
                // without this line the edits would be lost.
                presets[i] = preset;
            }
            owner.PresetList = presets;
            owner.SavePresetSettings();

            this.DialogResult = DialogResult.OK;
            Log.Write("SettingForm okButton_Click End");
        }
    }
}
