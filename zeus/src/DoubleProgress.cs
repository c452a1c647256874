/*
 * Shows a two-bar progress dialog with no control box: one bar for the current part, one for the
 * total, plus a count label and a description label, all set by the owning MainForm through setter
 * methods. Pressing Escape only sets a flag on that owner, and SetDescription pumps window
 * messages so the dialog repaints and sees keys during long work.
 */
using System.Windows.Forms;

namespace zeus
{
    public class DoubleProgress : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label scancountLabel;
        private ProgressBar progresspartBar;
        private Label descriptionLabel;
        private ProgressBar progresstotalBar;

        MainForm _Owner;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DoubleProgress));
            this.scancountLabel = new System.Windows.Forms.Label();
            this.progresspartBar = new System.Windows.Forms.ProgressBar();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.progresstotalBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // scancountLabel
            // 
            resources.ApplyResources(this.scancountLabel, "scancountLabel");
            this.scancountLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.scancountLabel.Name = "scancountLabel";
            // 
            // progresspartBar
            // 
            resources.ApplyResources(this.progresspartBar, "progresspartBar");
            this.progresspartBar.Name = "progresspartBar";
            this.progresspartBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            // 
            // descriptionLabel
            // 
            resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
            this.descriptionLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.descriptionLabel.Name = "descriptionLabel";
            // 
            // progresstotalBar
            // 
            resources.ApplyResources(this.progresstotalBar, "progresstotalBar");
            this.progresstotalBar.Name = "progresstotalBar";
            // 
            // DoubleProgress
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
            this.ControlBox = false;
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.scancountLabel);
            this.Controls.Add(this.progresspartBar);
            this.Controls.Add(this.progresstotalBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DoubleProgress";
            this.ShowIcon = false;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DoubleProgress_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        public DoubleProgress(MainForm mainform)
        {
            InitializeComponent();
            _Owner = mainform;
        }

        /// <summary>
        /// Set this before calling SetTotalProgressValue, because values above the current maximum
        /// are rejected there.
        /// </summary>
        public void SetProgressTotalBarMaximum(int value)
        {
            progresstotalBar.Maximum = value;
        }

        /// <summary>
        /// Out-of-range values are ignored rather than clamped: with Maximum 100, a value of 150
        /// leaves the bar where it was.
        /// </summary>
        public void SetPartProgressValue(int value)
        {
            if ((value <= progresspartBar.Maximum) && (value >= progresspartBar.Minimum))
            {
                progresspartBar.Value = value;
            }
        }

        public void SetTotalProgressValue(int value)
        {
            if ((value <= progresstotalBar.Maximum) && (value >= progresstotalBar.Minimum))
            {
                progresstotalBar.Value = value;
            }
        }

        public void SetScanCount(int current, int total)
        {
            scancountLabel.Text = string.Format("{0} / {1}", current, total);
        }

        public void SetDescription(string titlename)
        {
            descriptionLabel.Text = titlename;
            Application.DoEvents();         //一度この時点でいったん描画しないといけないっぽい。
        }

        /// <summary>
        /// Escape状態を取得
        /// </summary>
        private void DoubleProgress_KeyDown(object sender, KeyEventArgs e)
        {
            // The dialog does not close itself on Escape; the owner must read the flag.
            // SuppressKeyPress keeps the key from reaching any control.
            if (e.KeyCode == Keys.Escape)
            {
                _Owner.isEscapePress = true;
                e.SuppressKeyPress = true;
            }
        }
    }
}
