namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Defines points in time to take focus based on if on mouse down or mouse up events.
    /// </summary>
    public enum FocusOnMouseButtonState
    {
        /// <summary>
        /// Takes focus after registering the mouse down event.
        /// </summary>
        /// <remarks>This setting must be <see cref="MouseDown"/> to drag.</remarks>
        MouseDown,

        /// <summary>
        /// Takes focus after registering the mouse up event.
        /// </summary>
        MouseUp
    }
}
