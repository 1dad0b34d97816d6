using System.Windows;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Imaging.States
{
    /// <summary>
    /// Indicates a panning operation.
    /// </summary>
    public sealed class Panning : State
    {
        #region Public Constructor(s)
        /// <summary>
        /// Constructs a new <see cref="Panning" />.
        /// </summary>
        /// <param name="clickPoint">The point that was clicked to start panning operation.</param>
        /// <param name="previousState">The previous <see cref="State"/>.</param>
        public Panning(Point clickPoint, State previousState)
        {
            // Stores the state to restore when panning ends; DisablePanning assigns it back as-is.
            ClickPoint = clickPoint;
            PreviousState = previousState;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Returns the point that was last clicked.
        /// </summary>
        public Point ClickPoint { get; }
        /// <summary>
        /// Returns the previous state.
        /// </summary>
        public State PreviousState { get; }
        #endregion
    }
}
