/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Ellipse
{
    public partial class ConsolidatedEllipsePropertiesView : UserControl
    {
        public ConsolidatedEllipsePropertiesView()
        {
            InitializeComponent();
        }
    }
}
