namespace Quaneren.Presentation.Core.Actions
{
    using System;

    /// <summary>
    /// Provides event arguments for a <see cref="FocusTargetAction" />.
    /// </summary>
    public class FocusTargetEventArgs : EventArgs
    {
        /// <summary>
        /// The state
        /// </summary>
        private readonly object state;

        /// <summary>
        /// Leaves State null, which makes the action treat the event as a request for the default
        /// focus target.
        /// </summary>
        public FocusTargetEventArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FocusTargetEventArgs" /> class.
        /// </summary>
        /// <param name="state">The state.</param>
        public FocusTargetEventArgs(object state)
        {
            this.state = state;
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        public object State
        {
            get { return this.state; }
        }
    }
}
