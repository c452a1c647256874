/*
 * Fills the About dialog from the executing assembly's attributes. Without a product attribute it
 * falls back to twainAPName, and without a company attribute it shows an empty string.
 */
using System.Reflection;
using System.Windows.Forms;

namespace zeus
{
    /// <summary>
    /// The program's name, version and company, from the assembly.
    /// </summary>
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            AssemblyProductAttribute product = (AssemblyProductAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
            AssemblyCompanyAttribute company = (AssemblyCompanyAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute));
            // Trailing periods are trimmed from the menu caption, as with a menu item's ellipsis.
            this.Text = MDLocalize.GetString("Main_Menu_About").TrimEnd('.');
            this.productLabel.Text = product != null ? product.Product : MDUtilities.twainAPName;
            // The About_Version string is used as a format, with the assembly version filling its
            // placeholder.
            this.versionLabel.Text = string.Format(MDLocalize.GetString("About_Version"), assembly.GetName().Version);
            this.companyLabel.Text = company != null ? company.Company : string.Empty;
        }
    }
}
