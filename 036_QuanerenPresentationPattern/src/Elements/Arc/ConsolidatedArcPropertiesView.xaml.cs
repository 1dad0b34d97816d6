/*
 * Code-behind for the arc properties view; the constructor only loads the XAML content through
 * InitializeComponent.
 */
using Quaneren.Presentation.Pattern.Elements.Line;

namespace Quaneren.Presentation.Pattern.Elements.Arc
{
    /// <summary>
    /// Interaction logic for ConsolidatedArcPropertiesView.xaml
    /// </summary>
    public partial class ConsolidatedArcPropertiesView
    {
        public ConsolidatedArcPropertiesView()
        {
            InitializeComponent();
        }
    }
}
