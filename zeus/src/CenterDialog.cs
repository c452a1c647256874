using System;
using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// Centres the common dialog opened inside its using block over the owner: once the dialog's
    /// message loop runs, the dialog window is found and moved.
    /// </summary>
    public class CenterDialog : IDisposable
    {
        private const int MaxTries = 20;
        private readonly Form owner;
        private int tries;
        private bool disposed;

        public CenterDialog(Form owner)
        {
            this.owner = owner;
            owner.BeginInvoke(new MethodInvoker(FindDialog));
        }

        private void FindDialog()
        {
            if (disposed || ++tries > MaxTries)
            {
                return;
            }
            Form dialog = null;
            foreach (Form form in Application.OpenForms)
            {
                if (form != owner && form.Visible && form.Modal)
                {
                    dialog = form;
                }
            }
            if (dialog == null)
            {
                owner.BeginInvoke(new MethodInvoker(FindDialog));
                return;
            }
            dialog.StartPosition = FormStartPosition.Manual;
            dialog.Location = new System.Drawing.Point(owner.Left + (owner.Width - dialog.Width) / 2, owner.Top + (owner.Height - dialog.Height) / 2);
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
