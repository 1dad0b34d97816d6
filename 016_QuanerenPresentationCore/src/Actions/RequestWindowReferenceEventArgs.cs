using System;
using System.Windows;

namespace Quaneren.Presentation.Core.Actions
{
    /// <summary>
    /// Generic event arguments for a window to be returned to the
    /// requestor. Many times the View will handle the
    /// <see cref="RequestWindowReferenceAction"/> and return reference to
    /// the window. This allows an easy way for the ViewModels to get to
    /// the Window (View) to do tricky pieces of logic.
    /// </summary>
    public class RequestWindowReferenceEventArgs : EventArgs
    {
        /// <summary>
        /// Only holds a window set explicitly by the handler; the main-window fallback is applied
        /// in the getter, not stored here.
        /// </summary>
        private Window _window;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="RequestWindowReferenceEventArgs"/> class.
        /// </summary>
        public RequestWindowReferenceEventArgs(bool isUsingMainWindowAsDefault = false)
        {
            IsUsingMainWindowAsDefault = isUsingMainWindowAsDefault;
        }

        /// <summary>
        /// When true and no handler assigned a window, Window falls back to the application's main
        /// window instead of returning null.
        /// </summary>
        public bool IsUsingMainWindowAsDefault { get; }

        /// <summary>
        /// Gets the window to be used.
        /// </summary>
        public Window Window
        {
            get
            {
                if (_window != null)
                {
                    return _window;
                }

                // An explicitly assigned window always wins; with no assignment and no default
                // flag, the requestor gets null and must handle it.
                return IsUsingMainWindowAsDefault ? Application.Current.MainWindow : null;
            }
            set
            {
                _window = value;
            }
        }
    }
}
