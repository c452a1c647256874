using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// Asks Clip for the resolution of the clipped image, in ppi.
    /// </summary>
    public partial class ClipSettingForm : Form
    {
        private static readonly uint[] resolutions = { 500, 1000 };

        public ClipSettingForm()
        {
            InitializeComponent();
            this.Text = MDUtilities.twainAPName;
            this.resolutionLabel.Text = MDLocalize.GetString("Clip_Resolution");
            this.cancelButton.Text = MDLocalize.GetString("Button_Cancel");
            foreach (uint resolution in resolutions)
            {
                this.resolutionComboBox.Items.Add(resolution + " ppi");
            }
            this.resolutionComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The resolution chosen, e.g. 500.
        /// </summary>
        public uint GetResolution()
        {
            return resolutions[this.resolutionComboBox.SelectedIndex];
        }
    }
}
