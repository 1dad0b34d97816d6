/*
 * Code-behind for the column configuration dialog. The OK handler sets DialogResult to true, which
 * closes a window opened with ShowDialog and reports acceptance.
 */
using System.Windows;
using Quaneren.Core;
using Quaneren.Presentation.Core.Controls;

namespace Workflow.Preferences.ColumnConfiguration
{
    public partial class ColumnConfigurationWindow : UniformWindow
    {
        public ColumnConfigurationWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
