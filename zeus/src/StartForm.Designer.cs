namespace zeus
{
    partial class StartForm
    {
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label stepLabel;

        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.stepLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.titleLabel.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 20F, System.Drawing.FontStyle.Bold);
            this.titleLabel.Location = new System.Drawing.Point(12, 20);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(376, 50);
            this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.stepLabel.Location = new System.Drawing.Point(12, 90);
            this.stepLabel.Name = "stepLabel";
            this.stepLabel.Size = new System.Drawing.Size(376, 24);
            this.stepLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ClientSize = new System.Drawing.Size(400, 140);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.stepLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "StartForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
