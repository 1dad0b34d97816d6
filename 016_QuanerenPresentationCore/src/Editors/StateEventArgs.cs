/*
 * Carries the editor state before and after a change, plus two settable values that travel with
 * the event.
 */
using System;

namespace Quaneren.Presentation.Core.Editors
{
    public class StateEventArgs : EventArgs
    {
        public StateEventArgs(State previousState, State currentState)
        {
            PreviousState = previousState;
            CurrentState = currentState;
        }
        public State PreviousState { get; }
        public State CurrentState { get; }

        public bool IsRemainingInContinuousRendering { get; set; }

        public object ReleaseMouseCaptureCursor { get; set; }
    }
}
