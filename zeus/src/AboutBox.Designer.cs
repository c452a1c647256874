namespace zeus
{
    partial class AboutBox
    {
        private System.Windows.Forms.Label productLabel;
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.Label companyLabel;
        private System.Windows.Forms.Button okButton;

        private void InitializeComponent()
        {
            this.productLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.companyLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.productLabel.Location = new System.Drawing.Point(12, 12);
            this.productLabel.Size = new System.Drawing.Size(296, 20);
            this.versionLabel.Location = new System.Drawing.Point(12, 38);
            this.versionLabel.Size = new System.Drawing.Size(296, 20);
            this.companyLabel.Location = new System.Drawing.Point(12, 64);
            this.companyLabel.Size = new System.Drawing.Size(296, 20);
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(233, 96);
            this.okButton.Size = new System.Drawing.Size(75, 25);
            this.okButton.Text = "OK";
            this.AcceptButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(320, 133);
            this.Controls.Add(this.productLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.companyLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
