/*
 * Shows a fixed product name and the version number of the assembly holding this window, read by
 * reflection when it opens.
 */
using System.Reflection;
using System.Windows;

namespace Quaneren.CadShot.UI
{
    /// <summary>The program's name and version.</summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            product.Text = "CadShot";
            version.Text = "Version " + name.Version;
        }
    }
}
