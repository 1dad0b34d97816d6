using System.Windows;
using Quaneren.Presentation.Core.Controls;

namespace Workflow.ProductPackaging.Nesting
{
    /// <summary>
    /// Nesting options for each material of a packaging drop; its DataContext is the
    /// NestingOptionsDialog.
    /// </summary>
    public partial class NestingOptionsWindow : UniformWindow
    {
        public NestingOptionsWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
