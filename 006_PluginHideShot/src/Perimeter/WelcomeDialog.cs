/*
 * Shows the welcome window modally when the settings allow it, then writes the user's opt-out
 * choice back into the settings.
 */
using Plugin.HideShot.Settings;
using System.Windows;

namespace Plugin.HideShot.Perimeter
{
    internal class WelcomeDialog
    {
        public bool DoNotShowAgain { get; set; }

        public static void TryShowDialog(Window owner, IHideShotSettings settings)
        {
            if (!settings.ShowWelcomeDialog)
                return;
            // The WelcomeDialog instance is the window's data context, so DoNotShowAgain is read
            // from it after closing.
            var dataContext = new WelcomeDialog();
            var dialog      = new WelcomeWindow
            {
                Owner       = owner,
                DataContext = dataContext
            };
            dialog.ShowDialog();
            // Runs only after the modal dialog closes.
            settings.ShowWelcomeDialog = !dataContext.DoNotShowAgain;
        }
    }
}
