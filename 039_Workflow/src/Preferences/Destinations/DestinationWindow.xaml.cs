/*
 * Code-behind for the destination dialog: it loads the XAML-defined content and ends the dialog
 * with a true result when OK is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;
using Workflow.Preferences.Destinations.Images;
using Workflow.Properties;

namespace Workflow.Preferences.Destinations
{
    /// <summary>
    ///     Interaction logic for DestinationWindow.xaml
    /// </summary>
    public partial class DestinationWindow : UniformWindow
    {
        public DestinationWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and that call then
            // returns true.
            DialogResult = true;
        }
    }
}
