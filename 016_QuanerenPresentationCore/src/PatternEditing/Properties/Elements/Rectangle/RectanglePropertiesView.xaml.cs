/*
 * Code-behind for the rectangle properties view; the constructor does nothing beyond loading the
 * XAML markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Rectangle
{
    /// <summary>
    /// Interaction logic for RectanglePropertiesView.xaml
    /// </summary>
    public partial class RectanglePropertiesView : UserControl
    {
        public RectanglePropertiesView()
        {
            InitializeComponent();
        }
    }
}
