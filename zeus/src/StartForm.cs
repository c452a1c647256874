using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// The splash shown while MainForm's constructor works, with the step it is at.
    /// </summary>
    public partial class StartForm : Form
    {
        public StartForm()
        {
            InitializeComponent();
            this.Text = MDUtilities.twainAPName;
            this.titleLabel.Text = MDUtilities.twainAPName;
        }

        /// <summary>
        /// Shows the step and repaints at once, since the caller keeps the thread busy; the pending
        /// messages are handled so that a splash just shown gets painted too.
        /// </summary>
        public void updatestring(string text)
        {
            this.stepLabel.Text = text;
            this.Refresh();
            Application.DoEvents();
        }
    }
}
