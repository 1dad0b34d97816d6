using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PatternSmith.Crashing
{
    /// <summary>
    /// Dialog to display the results of the project recovery operation.
    /// </summary>
    public partial class ProjectRecoveryResultsWindow : UniformWindow
    {
        /// <summary>
        /// Its DataContext is set by the caller to the list of results.
        /// </summary>
        public ProjectRecoveryResultsWindow()
        {
            InitializeComponent();
		}
    }
}
