using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// A progress window; MainForm only holds a field of this type.
    /// </summary>
    public class ProgressBarForm : Form
    {
    }
}
