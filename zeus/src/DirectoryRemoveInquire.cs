using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// Asks how folders leave the list: from the list only (0) or with their files deleted (1).
    /// </summary>
    public partial class DirectoryRemoveInquire : Form
    {
        public DirectoryRemoveInquire(ushort removeMethod)
        {
            InitializeComponent();
            this.Text = MDUtilities.twainAPName;
            this.questionLabel.Text = MDLocalize.GetString("DirRemove_Question");
            this.listOnlyRadioButton.Text = MDLocalize.GetString("DirRemove_ListOnly");
            this.deleteFilesRadioButton.Text = MDLocalize.GetString("DirRemove_DeleteFiles");
            this.dontAskCheckBox.Text = MDLocalize.GetString("DirRemove_DontAskAgain");
            this.cancelButton.Text = MDLocalize.GetString("Button_Cancel");
            this.listOnlyRadioButton.Checked = removeMethod != 1;
            this.deleteFilesRadioButton.Checked = removeMethod == 1;
        }

        /// <summary>
        /// False when the user asked not to be asked again.
        /// </summary>
        public bool IsShowDialog()
        {
            return !this.dontAskCheckBox.Checked;
        }

        public ushort GetRemoveMethod()
        {
            return (ushort)(this.deleteFilesRadioButton.Checked ? 1 : 0);
        }
    }
}
