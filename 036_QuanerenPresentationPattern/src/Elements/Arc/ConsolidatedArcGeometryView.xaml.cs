/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
    /// <summary>
    /// Interaction logic for ConsolidatedArcGeometryView.xaml
    /// </summary>
    public partial class ConsolidatedArcGeometryView : UserControl
    {
        public ConsolidatedArcGeometryView()
        {
            InitializeComponent();
        }
    }
}
