using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// A hidden window that MainForm finds by its caption and posts MSG_FROM_MAIN_TO_RECEIVE to;
    /// on that message the owner starts the next scan pass, after the handler that posted it has
    /// returned. Its handle exists from construction; it is never shown.
    /// </summary>
    public class ReceiveMessage : Form
    {
        private readonly MainForm owner;

        public ReceiveMessage(MainForm owner)
        {
            this.owner = owner;
            this.Text = MDUtilities.twainAPName + " ReceiveMessage";
            this.ShowInTaskbar = false;
            this.CreateHandle();
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == MDUtilities.MSG_FROM_MAIN_TO_RECEIVE)
            {
                Log.Write("ReceiveMessage : MSG_FROM_MAIN_TO_RECEIVE");
                owner.EnableTwainSource();
                return;
            }
            base.WndProc(ref m);
        }
    }
}
