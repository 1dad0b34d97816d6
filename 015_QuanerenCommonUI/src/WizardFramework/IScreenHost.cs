using System.Windows;

namespace Quaneren.Common.UI.WizardFramework
{
    /// <summary>
    /// An object implementing IScreenHost is responsible for displaying the NavigationView of the
    /// CurrentScreen.
    /// </summary>
    public interface IScreenHost
    {
        /// <summary>
        /// The screen currently being displayed.
        /// </summary>
        Screen CurrentScreen { get; }

        /// <summary>
        /// View rendered for the current screen; it changes whenever CurrentScreen changes.
        /// </summary>
        object NavigationView { get; }

        /// <summary>
        /// Settable so the host can be attached to the window that shows it.
        /// </summary>
        Window WizardWindow { get; set; }
    }
}
