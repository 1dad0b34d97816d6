using Quaneren.Core.Plotting;

namespace Quaneren.Presentation.Pattern.Reports
{
    /// <summary>
    /// Helpers shared by the change reports.
    /// </summary>
    public static class ReportHelper
    {
        /// <summary>
        /// The icon of a tool is the one named after its process type (Cut, Mark, Drill, ...).
        /// </summary>
        public static string GetToolIcon(Tool tool) => tool.ProcessType.ToString();
    }
}
