using System.Windows;
using System.Windows.Controls;

namespace Quaneren.CadShotVision.Settings
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView 
    {
        public SettingsView()
        {
            // Loads the XAML so the private shared-size panels exist before anything touches them.
            InitializeComponent();
        }
    }
}
