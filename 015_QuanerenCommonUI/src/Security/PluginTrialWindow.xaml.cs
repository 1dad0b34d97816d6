using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.Common.UI.Security
{
    public partial class PluginTrialWindow : UniformWindow
    {

        /// <summary>
        /// Code-behind only loads the XAML. PluginTrialDialog.Show sets the DataContext, the owner
        /// and the title.
        /// </summary>
        public PluginTrialWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The launch command only records the choice; the window closes here.
        /// </summary>
        private void LaunchButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

    }
}
