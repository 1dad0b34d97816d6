/*
 * Holds a plot count and whether to ask the user for one.
 */
namespace Quaneren.PatternSmith.Plotting.Quotas
{
    internal class PlotQuotaHelper
    {
        public int PlotCount { get; set; }

        public bool PromptForCount { get; set; }
    }
}
