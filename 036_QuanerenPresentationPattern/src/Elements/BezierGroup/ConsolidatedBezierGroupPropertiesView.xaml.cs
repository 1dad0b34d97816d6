/*
 * WPF code-behind whose constructor loads the view's XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.BezierGroup
{
    public partial class ConsolidatedBezierGroupPropertiesView : UserControl
    {
        public ConsolidatedBezierGroupPropertiesView()
        {
            InitializeComponent();
        }
    }
}
