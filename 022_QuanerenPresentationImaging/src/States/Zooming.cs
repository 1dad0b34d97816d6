using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Imaging.States
{
    /// <summary>
    /// Represents the state of an image editor when it is zooming.
    /// </summary>
    public sealed class Zooming : State
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Zooming"/> class.
        /// </summary>
        /// <param name="previousState">The state to return to when the zooming state is exited.</param>
        public Zooming(State previousState)
        {
            // Kept so that leaving zoom mode restores whatever state was active before, either
            // ViewerNavigation or None, instead of always falling back to the default state.
            PreviousState = previousState;
        }

        /// <summary>
        /// Gets the state to return to when the zooming state is exited.
        /// </summary>
        public State PreviousState { get; }
    }
}
