/*
 * Code-behind for the barcode element view; its constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Barcode
{
    /// <summary>
    /// Interaction logic for BarcodeElementView.xaml
    /// </summary>
    public partial class BarcodeElementView : UserControl
    {
        public BarcodeElementView()
        {
            InitializeComponent();
        }
    }
}
