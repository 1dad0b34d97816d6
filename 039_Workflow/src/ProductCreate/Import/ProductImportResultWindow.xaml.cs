/*
 * Code-behind for the modal window that shows an import result; OK sets DialogResult to true,
 * which closes it.
 */
using Quaneren.Presentation.Core.Controls;

namespace Workflow.ProductCreate.Import
{
    /// <summary>
    /// Interaction logic for ProductImportResultWindow.xaml
    /// </summary>
    public partial class ProductImportResultWindow : UniformWindow
    {
        public ProductImportResultWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
