/*
 * Code-behind for the Bezier group geometry view, whose constructor only loads its XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows.Controls;


namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.BezierGroup
{
    /// <summary>
    /// Interaction logic for BezierGroupGeometryView.xaml
    /// </summary>
    public partial class BezierGroupGeometryView : UserControl
    {
        public BezierGroupGeometryView()
        {
            InitializeComponent();
        }
    }
}
