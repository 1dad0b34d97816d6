/*
 * Code-behind for the circle properties view; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Circle
{
    public partial class CirclePropertiesView : UserControl
    {
        public CirclePropertiesView()
        {
            InitializeComponent();
        }
    }
}
