/*
 * WPF user control built solely from its XAML markup.
 */
using System.Windows.Controls;

namespace Quaneren.Conversion.Pdf.Dialog
{
    public partial class PdfLayerView : UserControl
    {
        public PdfLayerView()
        {
            // Named XAML elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
