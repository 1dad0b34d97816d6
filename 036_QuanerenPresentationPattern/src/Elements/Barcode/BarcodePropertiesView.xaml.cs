/*
 * Code-behind for a WPF user control; its constructor only calls InitializeComponent to load the
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Barcode
{
    /// <summary>
    /// Interaction logic for BarcodePropertiesView.xaml
    /// </summary>
    public partial class BarcodePropertiesView : UserControl
    {
        public BarcodePropertiesView()
        {
            InitializeComponent();
        }
    }
}
