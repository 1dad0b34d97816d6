/*
 * Code-behind for a modal window whose OK button accepts the dialog.
 */
using Quaneren.Presentation.Core.Controls;

namespace Workflow.Orders.Views
{
    /// <summary>
    /// Interaction logic for ColumnConfigurationWindow.xaml
    /// </summary>
    public partial class ColumnConfigurationWindow : UniformWindow
    {
        public ColumnConfigurationWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
