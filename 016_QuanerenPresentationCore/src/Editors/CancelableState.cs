/*
 * Holds a required cancel callback, rejecting null at construction, and runs it each time Cancel
 * is called.
 */
using System;

namespace Quaneren.Presentation.Core.Editors
{
    public abstract class CancelableState : State
    {
        private readonly Action _cancelAction;

        protected CancelableState(Action cancelAction)
        {
            _cancelAction = cancelAction ?? throw new ArgumentNullException(nameof(cancelAction));
        }

        public void Cancel()
        {
            _cancelAction();
        }
    }
}
