namespace Quaneren.Presentation.Plotting
{
    /// <summary>
    /// Visual state of a plotted copy; Finished and Recut drive the hover and recut marking
    /// behaviour in the actions.
    /// </summary>
    public enum PlottingVisualState
    {
        /// <summary>
        /// Waiting state when the machine slides and cuts.
        /// </summary>
        Waiting,
        /// <summary>
        /// Started state when the machine slides and cuts.
        /// </summary>
        Started,
        /// <summary>
        /// Finished state when the machine slides and cuts.
        /// </summary>
        Finished,
        /// <summary>
        /// Mark for recut state when the machine slides and cuts.
        /// </summary>
        Recut,
        /// <summary>
        /// Source pattern state when the machine has reloaded a new block.
        /// </summary>
        Source
    }
}
