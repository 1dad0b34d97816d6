/*
 * Code-behind for the consolidated barcode geometry view; its constructor only loads the
 * XAML-defined UI.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    /// <summary>
    /// Interaction logic for ConsolidatedBarcodeGeometryView.xaml
    /// </summary>
    public partial class ConsolidatedBarcodeGeometryView : UserControl
    {
        public ConsolidatedBarcodeGeometryView()
        {
            InitializeComponent();
        }
    }
}
