namespace zeus
{
    partial class DirectoryRemoveInquire
    {
        private System.Windows.Forms.Label questionLabel;
        private System.Windows.Forms.RadioButton listOnlyRadioButton;
        private System.Windows.Forms.RadioButton deleteFilesRadioButton;
        private System.Windows.Forms.CheckBox dontAskCheckBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        private void InitializeComponent()
        {
            this.questionLabel = new System.Windows.Forms.Label();
            this.listOnlyRadioButton = new System.Windows.Forms.RadioButton();
            this.deleteFilesRadioButton = new System.Windows.Forms.RadioButton();
            this.dontAskCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.questionLabel.Location = new System.Drawing.Point(12, 12);
            this.questionLabel.Size = new System.Drawing.Size(356, 20);
            this.listOnlyRadioButton.Location = new System.Drawing.Point(24, 40);
            this.listOnlyRadioButton.Name = "listOnlyRadioButton";
            this.listOnlyRadioButton.Size = new System.Drawing.Size(344, 22);
            this.deleteFilesRadioButton.Location = new System.Drawing.Point(24, 66);
            this.deleteFilesRadioButton.Name = "deleteFilesRadioButton";
            this.deleteFilesRadioButton.Size = new System.Drawing.Size(344, 22);
            this.dontAskCheckBox.Location = new System.Drawing.Point(12, 100);
            this.dontAskCheckBox.Name = "dontAskCheckBox";
            this.dontAskCheckBox.Size = new System.Drawing.Size(356, 22);
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(212, 134);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 25);
            this.okButton.Text = "OK";
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(293, 134);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(380, 171);
            this.Controls.Add(this.questionLabel);
            this.Controls.Add(this.listOnlyRadioButton);
            this.Controls.Add(this.deleteFilesRadioButton);
            this.Controls.Add(this.dontAskCheckBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DirectoryRemoveInquire";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
