namespace Quaneren.Presentation.Pattern.Tools.Optimizing
{
    /// <summary>
    /// Action reported by Perimeter Start Selection Tool
    /// </summary>
    public enum PerimeterStartSelectionToolReportAction
    {
        /// <summary>
        /// Perimeter Start Entity is Changed
        /// </summary>
        Changed,

        /// <summary>
        /// Perimeter Start Entity is Cleared
        /// </summary>
        Cleared
    }
}
