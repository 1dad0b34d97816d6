
namespace Quaneren.PatternSmith.Plotting
{
    /// <summary>
    /// Determines if a sage is selected when the send to plotter button is pushed
    /// </summary>
    public enum CanPlotStatus
    {
        /// <summary>
        /// The values are numbered implicitly from 0. Only Available is the fully ready state.
        /// </summary>
        Available,
        NotSelected,
        NotSupported,
        NeedsToBeRediscovered,
        InUse,
        /// <summary>
        /// The plotter is available, but plotting cannot go ahead for another reason.
        /// </summary>
        AvailableButCantPlot
    }
}
