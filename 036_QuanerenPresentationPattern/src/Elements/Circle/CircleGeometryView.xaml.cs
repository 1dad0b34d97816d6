/*
 * Code-behind for the circle geometry view; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    public partial class CircleGeometryView : UserControl
    {
        public CircleGeometryView()
        {
            InitializeComponent();
        }
    }
}
