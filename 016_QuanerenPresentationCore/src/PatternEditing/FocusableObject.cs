/*
 * An observable object that raises FocusRequested whenever either Focus overload is called, so a
 * listener such as a view can move focus. A non-null state is carried in FocusTargetEventArgs, and
 * a null state sends plain EventArgs. Host always returns null here.
 */
using System;
using Quaneren.Core;
using Quaneren.Presentation.Core.Actions;

namespace Quaneren.Presentation.Core.PatternEditing
{
    /// <summary>
    /// An observable object that can request focus.
    /// </summary>
    public class FocusableObject : ObservableObject, IFocusable
    {
        #region Events/Delegates

        public event EventHandler FocusRequested;

        #endregion

        #region Properties

        public IToolHost Host
        {
            get { return null; }
        }

        #endregion

        #region Methods

        public void Focus()
        {
            RequestFocus(null);
        }

        public void Focus(object state)
        {
            RequestFocus(state);
        }

        protected virtual void RequestFocus(object state)
        {
            // With no subscribers the null-conditional call does nothing. Subclasses overriding
            // this method change what both Focus overloads do.
            FocusRequested?.Invoke(this, state == null ? new EventArgs() : new FocusTargetEventArgs(state));
        }

        #endregion
    }
}
