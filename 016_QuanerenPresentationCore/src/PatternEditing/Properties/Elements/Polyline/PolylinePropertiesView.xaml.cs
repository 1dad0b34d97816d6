/*
 * Code-behind for the polyline properties view; the constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Polyline
{
    /// <summary>
    /// Interaction logic for PolylinePropertiesView.xaml
    /// </summary>
    public partial class PolylinePropertiesView : UserControl
    {
        public PolylinePropertiesView()
        {
            InitializeComponent();
        }
    }
}
