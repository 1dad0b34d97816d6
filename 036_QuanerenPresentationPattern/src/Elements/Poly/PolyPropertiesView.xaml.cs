/*
 * Code-behind whose constructor only loads the XAML-defined polyline properties content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    /// <summary>
    ///     Interaction logic for PolyPropertiesView.xaml
    /// </summary>
    public partial class PolyPropertiesView : UserControl
    {
        public PolyPropertiesView()
        {
            this.InitializeComponent();
        }
    }
}
