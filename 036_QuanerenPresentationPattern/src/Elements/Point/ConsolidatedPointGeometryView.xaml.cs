/*
 * WPF code-behind that only loads the view's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Point
{
    public partial class ConsolidatedPointGeometryView : UserControl
    {
        public ConsolidatedPointGeometryView()
        {
            InitializeComponent();
        }
    }
}
