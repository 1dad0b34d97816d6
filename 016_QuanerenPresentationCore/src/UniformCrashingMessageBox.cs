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
    }
}
