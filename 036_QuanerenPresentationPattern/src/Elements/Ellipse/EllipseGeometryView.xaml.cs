/*
 * Code-behind whose constructor only builds the XAML-defined ellipse geometry view.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
  /// <summary>
    /// Interaction logic for EllipseGeometryView.xaml
    /// </summary>
    public partial class EllipseGeometryView : UserControl
    {
        public EllipseGeometryView()
        {
            InitializeComponent();
        }
    }
}
