using System.Windows.Controls;

namespace Quaneren.PatternSmith.Printing
{
    /// <summary>
    /// One printed project summary page (DataContext: ProjectSummary) with its pattern, material
    /// and nest grids; PrintWindowContext measures an empty one to know how many rows fit a page.
    /// </summary>
    public partial class ProjectSummaryView : UserControl
    {
        public ProjectSummaryView()
        {
            InitializeComponent();
        }
    }
}
