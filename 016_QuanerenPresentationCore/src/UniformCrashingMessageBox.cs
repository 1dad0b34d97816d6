using System.Windows;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// The message shown when a program stops on an unhandled exception: the error text (which names
    /// the log file) with the caller's buttons, on top of every other window.
    /// </summary>
    public static class UniformCrashingMessageBox
    {
        /// <summary>
        /// Shows the crash message and returns the button chosen. This box offers no diagnostics
        /// option, so <paramref name="createDiagnosticFile"/> is always false.
        /// </summary>
        public static MessageBoxResult Show(string logsPath, string messageBoxText, string caption, MessageBoxButton button,
            MessageBoxImage icon, out bool createDiagnosticFile)
        {
            createDiagnosticFile = false;
            return MessageBox.Show(messageBoxText, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.DefaultDesktopOnly);
        }

        /// <summary>
        /// The form with the relaunch options under the error text: returns true when the user
        /// chooses to relaunch. Like the form above it offers neither diagnostics nor the data
        /// collection switch, so both out values are false.
        /// </summary>
        public static bool Show(string logsPath, string messageBoxText, string options, bool offerDataCollection,
            out bool createDiagnosticFile, out bool enableDataCollection)
        {
            enableDataCollection = false;
            return Show(logsPath, messageBoxText + "\n\n" + options, string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Error,
                out createDiagnosticFile) == MessageBoxResult.Yes;
        }
    }
}
