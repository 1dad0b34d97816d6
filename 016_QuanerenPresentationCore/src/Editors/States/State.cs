using System;
namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// Class State.
    /// </summary>
    public abstract class State
    {
        /// <summary>
        /// Invokes the specified action if we are the right kind of state.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public bool Invoke<T>(Action<T> action) where T : State
        {
            // Matches the exact runtime type only, so an instance of a subclass of T does not
            // match and the action is not run.
            if (GetType() != typeof(T))
            {
                return false;
            }
            action((T)this);
            return true;
        }

        /// <summary>
        /// Does nothing by default. Derived states override it to release their own resources.
        /// </summary>
        public virtual void Cleanup()
        {

        }

        public virtual bool IgnoreMouseCaptureInterface
        {
            get { return false; }
        }

        public virtual bool AllowStateToChangeOnLostKeyboardFocus
        {
            get { return true; }
        }
    }
}
