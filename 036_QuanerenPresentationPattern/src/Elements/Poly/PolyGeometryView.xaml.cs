/*
 * Code-behind whose constructor only loads the XAML-defined polyline geometry content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    /// <summary>
    ///     Interaction logic for PolyGeometryView.xaml
    /// </summary>
    public partial class PolyGeometryView : UserControl
    {
        public PolyGeometryView()
        {
            this.InitializeComponent();
        }
    }
}
