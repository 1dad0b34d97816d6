using System;
using System.Diagnostics;

namespace Quaneren.Core.States
{
    /// <summary>
    /// Handles transitioning between states given a <see cref="StateGraph"/>.
    /// </summary>
    [DebuggerDisplay("{CurrentState}")]
    public class StateManager
    {
        #region Event Support

        public event EventHandler<TransitionCompletedEventArgs> TransitionCompleted;

        protected void RaiseTransitionCompleted(State oldState, State newState)
        {
            var handler = TransitionCompleted;
            if (handler != null) handler(this, new TransitionCompletedEventArgs(oldState, newState));
        }


        public event EventHandler<TransitionFailedEventArgs> TransitionFailed;

        /// <summary>
        /// Returns true, meaning throw, when no handler is attached or a handler left
        /// ThrowException true. Only a handler that sets it false suppresses the throw.
        /// </summary>
        protected bool RaiseTransitionFailed(State oldState, State newState, FailureStyle failureStyle)
        {
            bool result = true;
            var handler = TransitionFailed;
            if (handler != null)
            {
                var eventArgs = new TransitionFailedEventArgs(oldState, newState, failureStyle == FailureStyle.Hard);
                handler(this, eventArgs);

                if (!eventArgs.ThrowException)
                    result = false;
            }
            return result;

        }

        #endregion // Event Support

        public enum FailureStyle
        {
            Hard,
            Soft
        }
        /// <summary>
        /// When set, every failed transition is treated as Soft, so it never throws, whatever the
        /// caller passed.
        /// </summary>
        private readonly bool _convertHardToSoftInRelease;

        /// <summary>
        /// Built as the instance identifier plus a fixed suffix. LogEvent never uses it.
        /// </summary>
        public readonly string LogTag;
        #region Logging Support
        private readonly Action<string> _loggingCallback;

        /// <summary>
        /// The message is formatted even with no callback, so a format string whose placeholders
        /// and args do not match throws either way.
        /// </summary>
        private void LogEvent(string format, params object[] args)
        {
            string result = string.Format(format, args);
            _loggingCallback?.Invoke(result);
        }

        #endregion
        public StateGraph StateGraph { get { return _stateGraph; } }
        private readonly StateGraph _stateGraph;

        private State _currentState;
        public State CurrentState
        {
            // Read under the same lock as Transition, so a reader never sees a half-made change.
            get { lock (_sync) return _currentState; }
        }

        private readonly object _sync = new object();

        /// <summary>
        /// Initializes the State manager ( Graph Walker ) to a given <see cref="StateGraph"/> (Graph). 
        /// </summary>
        /// <param name="graph">The StateGraph to follow.</param>
        /// <param name="loggingCallback">This is an optional callback that can be used to assist with logging.</param>
        /// <param name="instanceIdentifier"></param>
        public StateManager(StateGraph graph, Action<string> loggingCallback, string instanceIdentifier = "", bool convertHardToSoftInRelease = false)
        {

            if (graph == null)
                throw new ArgumentNullException(nameof(graph));

            _stateGraph = graph;
            _currentState = graph.StartState;
            _loggingCallback = loggingCallback;

            _convertHardToSoftInRelease = convertHardToSoftInRelease;
            LogTag = instanceIdentifier + "[StateManager] "; 
        }

        public StateManager(StateGraph graph, string instanceIdentifier = "", bool convertHardToSoftInRelease = false)
            : this(graph, null, instanceIdentifier, convertHardToSoftInRelease)
        {
        }

        /// <summary>
        /// Attempts to transition from the current state to the desired target state.
        /// </summary>
        /// <param name="targetState">The state to transition to.</param>
        /// <param name="failureStyle">The failure style for this transition.  Hard throws exception set converts hard to soft information. Soft just wont transition.</param>
        /// <exception cref="InvalidOperationException">transition from desired State</exception>
        /// <exception cref="InvalidOperationException">is rejected. This exception is thrown when the target state is unable to be transitioned to from the current state.</exception>
        public void Transition(State targetState, FailureStyle failureStyle)
        {
            // The whole transition runs under the lock, so the actions and handlers run on the
            // calling thread while it is held. A re-entrant Transition on the same thread is
            // allowed, because Monitor locks are re-entrant.
            lock (_sync)
            {
                State sourceState = _currentState;

                if (_stateGraph.EdgeExists(sourceState, targetState))
                {
                    Edge edgeToTransverse = _stateGraph.GetEdge(sourceState, targetState);

                    if (edgeToTransverse.TransitionAction != null)
                    {
                        LogEvent("Transitioning from {0} to {1} with Transition Action", edgeToTransverse.From, edgeToTransverse.To);
                        // The action runs before the state changes, so if it throws the state
                        // stays unchanged and no event is raised.
                        edgeToTransverse.TransitionAction(); // Invoke state transition function
                    }
                    _currentState = targetState; // Change our state
                    LogEvent("Transition from {0} to {1} complete.", edgeToTransverse.From, edgeToTransverse.To);

                    // The event fires before the post action, with CurrentState already showing
                    // the new state.
                    RaiseTransitionCompleted(sourceState, targetState);


                    if (edgeToTransverse.PostTransitionAction != null)
                    {
                        LogEvent("Executing post-transition action for {0} to {1}.", edgeToTransverse.From, edgeToTransverse.To);
                        edgeToTransverse.PostTransitionAction();
                        LogEvent("Post-transition action for {0} to {1} complete.", edgeToTransverse.From, edgeToTransverse.To);
                    }
                }
                else
                {
                    //make sure we not attempting to transition to the current state and trap it outside of the EdgeExists call
                    //above.
                    if (!sourceState.Equals(targetState))
                    {
                        // If RaiseTransitionFailed returns true, the user did not specify that we ignore the base failure mode.
                        // This means we throw the exception giving them the ability to specify errors that are hard exceptions
                        // as well as just cancelling in the handler.
                        var raiseException = RaiseTransitionFailed(sourceState, targetState, failureStyle);


                        if (_convertHardToSoftInRelease) //if the convert hard to soft flag is on then make this a non hard failure.
                        {
                            failureStyle = FailureStyle.Soft;
                        }

                        if (failureStyle == FailureStyle.Hard)
                        {
                            string message = $"Transition from {sourceState} to {targetState} rejected";
                            LogEvent(message);
                            // A Hard failure is always logged, even when a handler has suppressed
                            // the throw.
                            if (raiseException)
                                throw new InvalidOperationException(message);
                        }
                        else
                        {
                            LogEvent("Transition from {0} to {1} not found", sourceState, targetState);
                        }
                    }

                }



            }
        }

        /// <summary>
        /// Attempts to transition from the current state to the desired target state.
        /// </summary>
        /// <param name="targetState">The state to transition to.</param>
        public void Transition(State targetState)
        {
            // The default style is Hard, so an invalid target throws unless a handler sets
            // ThrowException to false.
            Transition(targetState, FailureStyle.Hard);
        }

        /// <summary>
        /// Forcefully transition to a state. Only recommended when you have cycles or edges not in the state graph that need
        /// to be transitioned to for logical bookkeeping purposes.
        /// </summary>
        /// <param name="targetState">The state to transition to.</param>
        public void ForceTransition(State targetState)
        {
            // The edge check runs outside the lock, so another thread may move the state before
            // Transition or the forced set runs.
            State sourceState = CurrentState;

            if (this.StateGraph.EdgeExists(sourceState, targetState))
            {
                Transition(targetState); // Has Supported Transitions -- leverage in case of logic / state handlers for this transition
            }
            else
            {
                lock (_sync)
                {
                    LogEvent("Forcing Transition from {0} to {1}.", sourceState, targetState);
                    // Skips actions and events, and can set a state that is not in the graph.
                    _currentState = targetState; // No edge exists -- brute force the transition
                }
            }

        }
    }

    public class TransitionCompletedEventArgs : EventArgs
    {
        public State OldState { get; private set; }
        public State NewState { get; private set; }

        public TransitionCompletedEventArgs(State oldState, State newState)
        {
            OldState = oldState;
            NewState = newState;
        }
    }
    public class TransitionFailedEventArgs : EventArgs
    {
        public State OldState { get; private set; }
        public State NewState { get; private set; }
        public bool HardFailure { get; private set; }
        /// <summary>
        /// This property specifies if the active throws an exception or not.  By default it is set to true. This means it will
        /// throw an exception on a hard failure unless a handler sets it to false.
        /// </summary>
        public bool ThrowException;
        /// <summary>
        /// ThrowException starts true, so a handler has to opt out explicitly to stop the throw.
        /// </summary>
        public TransitionFailedEventArgs(State oldState, State newState, bool hardFailure)
        {
            OldState = oldState;
            NewState = newState;
            HardFailure = hardFailure;
            ThrowException = true;

        }
    }
}
