/*
 * Code-behind for the modal copy-product window; OK sets DialogResult to true, which closes the
 * window and makes ShowDialog return true.
 */
using System.Windows;
using System.Windows.Controls;
using Quaneren.Presentation.Core.Controls;

namespace Workflow.ProductCreate.Copy
{
    public partial class CopyProductWindow : UniformWindow
    {
        public CopyProductWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
