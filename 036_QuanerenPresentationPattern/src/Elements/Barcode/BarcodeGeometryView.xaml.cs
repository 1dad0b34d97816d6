/*
 * Code-behind for a WPF user control; its constructor only calls InitializeComponent to load the
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    /// <summary>
    /// Interaction logic for BarcodeGeometryView.xaml
    /// </summary>
    public partial class BarcodeGeometryView : UserControl
    {
        public BarcodeGeometryView()
        {
            InitializeComponent();
        }
    }
}
