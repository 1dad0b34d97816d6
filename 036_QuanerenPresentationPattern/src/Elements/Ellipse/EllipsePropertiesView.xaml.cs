/*
 * Code-behind for a WPF user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    public partial class EllipsePropertiesView : UserControl
    {
        public EllipsePropertiesView()
        {
            InitializeComponent();
        }
    }
}
