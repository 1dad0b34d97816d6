/*
 * Code-behind for a WPF user control; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    public partial class ConsolidatedCircleGeometryView : UserControl
    {
        public ConsolidatedCircleGeometryView()
        {
            InitializeComponent();
        }
    }
}
