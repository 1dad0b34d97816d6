/*
 * Column assignment window. OK sets DialogResult to true, which closes it and makes its ShowDialog
 * call return true.
 */
using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Workflow.Preferences.ColumnAssignment
{
    public partial class ColumnAssignmentWindow : UniformWindow
    {
        public ColumnAssignmentWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
