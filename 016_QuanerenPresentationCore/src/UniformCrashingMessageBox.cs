using System.Windows;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// The message shown when a program stops on an unhandled exception: the error text (which names
    /// the log file) with the window's Yes and No, on top of every other window.
    /// </summary>
    public static class UniformCrashingMessageBox
    {
        /// <summary>
        /// Shows the crash message (its text ends with a Yes/No question) under the caption and
        /// returns Yes or No as chosen; the user also chooses whether a diagnostic file is created.
        /// No data collection is offered. The window has Yes and No only and shows no icon.
        /// </summary>
        public static MessageBoxResult Show(string logsPath, string messageBoxText, string caption, MessageBoxButton button,
            MessageBoxImage icon, out bool createDiagnosticFile)
        {
            var window = new UniformCrashingMessageBoxWindow(messageBoxText, false) { Title = caption };
            var yes = window.ShowDialog() == true;
            createDiagnosticFile = window.CreateDiagnosticFile;
            return yes ? MessageBoxResult.Yes : MessageBoxResult.No;
        }

        /// <summary>
        /// The form with the relaunch question under the error text: returns true when the user
        /// answers Yes (relaunch). The user also chooses whether a diagnostic file is created and,
        /// when <paramref name="offerDataCollection"/> is set, whether data collection is turned
        /// on; otherwise <paramref name="enableDataCollection"/> is false.
        /// </summary>
        public static bool Show(string logsPath, string messageBoxText, string options, bool offerDataCollection,
            out bool createDiagnosticFile, out bool enableDataCollection)
        {
            var window = new UniformCrashingMessageBoxWindow(messageBoxText + "\n\n" + options, offerDataCollection);
            var relaunch = window.ShowDialog() == true;
            createDiagnosticFile = window.CreateDiagnosticFile;
            enableDataCollection = offerDataCollection && window.EnableDataCollection;
            return relaunch;
        }
    }
}
