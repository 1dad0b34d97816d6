/*
 * Code-behind for the consolidated spline properties view; its constructor only loads the layout
 * declared in the matching XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Quaneren.Presentation.Pattern.Elements.Spline
{
    /// <summary>
    /// Interaction logic for ConsolidatedSplinePropertiesView.xaml
    /// </summary>
    public partial class ConsolidatedSplinePropertiesView : UserControl
    {
        public ConsolidatedSplinePropertiesView()
        {
            InitializeComponent();
        }
    }
}
