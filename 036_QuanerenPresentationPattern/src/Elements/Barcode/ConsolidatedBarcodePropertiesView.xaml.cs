/*
 * Code-behind for the consolidated barcode properties view; its constructor only loads the
 * XAML-defined UI.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    /// <summary>
    /// Interaction logic for ConsolidatedBarcodePropertiesView.xaml
    /// </summary>
    public partial class ConsolidatedBarcodePropertiesView : UserControl
    {
        public ConsolidatedBarcodePropertiesView()
        {
            InitializeComponent();
        }
    }
}
