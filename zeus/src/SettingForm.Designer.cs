namespace zeus
{
    partial class SettingForm
    {
        private System.Windows.Forms.Label saveLocationLabel;
        private System.Windows.Forms.TextBox saveLocationTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Label lampHeaderLabel;
        private System.Windows.Forms.Label autoHeaderLabel;
        private System.Windows.Forms.Label manualHeaderLabel;
        private System.Windows.Forms.Label[] presetLabels = new System.Windows.Forms.Label[4];
        private System.Windows.Forms.ComboBox[] lampComboBoxes = new System.Windows.Forms.ComboBox[4];
        private System.Windows.Forms.CheckBox[] autoCheckBoxes = new System.Windows.Forms.CheckBox[4];
        private System.Windows.Forms.NumericUpDown[] manualUpDowns = new System.Windows.Forms.NumericUpDown[4];
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        private void InitializeComponent()
        {
            this.saveLocationLabel = new System.Windows.Forms.Label();
            this.saveLocationTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.lampHeaderLabel = new System.Windows.Forms.Label();
            this.autoHeaderLabel = new System.Windows.Forms.Label();
            this.manualHeaderLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.saveLocationLabel.Location = new System.Drawing.Point(12, 15);
            this.saveLocationLabel.Size = new System.Drawing.Size(110, 20);
            this.saveLocationTextBox.Location = new System.Drawing.Point(128, 12);
            this.saveLocationTextBox.Name = "saveLocationTextBox";
            this.saveLocationTextBox.Size = new System.Drawing.Size(300, 22);
            this.browseButton.Location = new System.Drawing.Point(434, 11);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(86, 25);
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            this.lampHeaderLabel.Location = new System.Drawing.Point(70, 50);
            this.lampHeaderLabel.Size = new System.Drawing.Size(110, 20);
            this.autoHeaderLabel.Location = new System.Drawing.Point(190, 50);
            this.autoHeaderLabel.Size = new System.Drawing.Size(130, 20);
            this.manualHeaderLabel.Location = new System.Drawing.Point(330, 50);
            this.manualHeaderLabel.Size = new System.Drawing.Size(150, 20);
            this.Controls.Add(this.saveLocationLabel);
            this.Controls.Add(this.saveLocationTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.lampHeaderLabel);
            this.Controls.Add(this.autoHeaderLabel);
            this.Controls.Add(this.manualHeaderLabel);
            for (int i = 0; i < 4; i++)
            {
                int top = 76 + i * 32;
                this.presetLabels[i] = new System.Windows.Forms.Label();
                this.presetLabels[i].Location = new System.Drawing.Point(12, top + 3);
                this.presetLabels[i].Size = new System.Drawing.Size(50, 20);
                this.presetLabels[i].Text = "M" + (i + 1);
                this.lampComboBoxes[i] = new System.Windows.Forms.ComboBox();
                this.lampComboBoxes[i].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.lampComboBoxes[i].Location = new System.Drawing.Point(70, top);
                this.lampComboBoxes[i].Name = "lampComboBox" + (i + 1);
                this.lampComboBoxes[i].Size = new System.Drawing.Size(110, 24);
                this.autoCheckBoxes[i] = new System.Windows.Forms.CheckBox();
                this.autoCheckBoxes[i].Location = new System.Drawing.Point(190, top);
                this.autoCheckBoxes[i].Name = "autoCheckBox" + (i + 1);
                this.autoCheckBoxes[i].Size = new System.Drawing.Size(130, 24);
                this.manualUpDowns[i] = new System.Windows.Forms.NumericUpDown();
                this.manualUpDowns[i].DecimalPlaces = 2;
                this.manualUpDowns[i].Increment = 0.1M;
                this.manualUpDowns[i].Minimum = 0.1M;
                this.manualUpDowns[i].Maximum = 10M;
                this.manualUpDowns[i].Location = new System.Drawing.Point(330, top);
                this.manualUpDowns[i].Name = "manualUpDown" + (i + 1);
                this.manualUpDowns[i].Size = new System.Drawing.Size(90, 22);
                this.Controls.Add(this.presetLabels[i]);
                this.Controls.Add(this.lampComboBoxes[i]);
                this.Controls.Add(this.autoCheckBoxes[i]);
                this.Controls.Add(this.manualUpDowns[i]);
            }
            this.okButton.Location = new System.Drawing.Point(364, 214);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 25);
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(445, 214);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(532, 251);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
