namespace Quaneren.Presentation.Core.Editors.Visuals
{
    /// <summary>
    /// A visual whose look follows its availability for the current tool.
    /// </summary>
    public interface IAvailabilityStateVisual
    {
        VisualAvailabilityState State { get; }

        /// <summary>
        /// Returns whether the state changed.
        /// </summary>
        bool SetVisualState(VisualAvailabilityState state, SelectionStateRenderOption renderOption);
    }
}
