/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
    /// <summary>
    /// Interaction logic for ConsolidatedBezierGeometryView.xaml
    /// </summary>
    public partial class ConsolidatedBezierGeometryView : UserControl
    {
        public ConsolidatedBezierGeometryView()
        {
            InitializeComponent();
        }

       
    }
}
