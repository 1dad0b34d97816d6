/*
 * Immutable panning state that holds the start point for the first pan step and the state that
 * DisablePanning restores.
 */
namespace Plugin.Revolver.Presentation.States
{
    using System.Windows;
    using Quaneren.Presentation.Core.Editors;

    public class Pan : State
    {
        public Pan(Point clickPoint, State previousState)
        {
            ClickPoint = clickPoint;
            PreviousState = previousState;
        }

        public Point ClickPoint { get; }

        public State PreviousState { get; }
    }
}
