/*
 * Runs a material library import behind a modal progress window. The file is read fully into
 * memory and wrapped in an ImportLibraryAction together with its extension and the saved import
 * option. That action is queued on the library manager, with the dialog itself passed as the
 * action's last argument.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.MaterialLibrary.Server.Properties;
using Resources = Quaneren.MaterialLibrary.Server.Properties.Resources;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// A dialog for handling material library import
    /// </summary>
    public class MaterialLibraryImportDialog : ProcessNotificationDialogBase
    {
        public MaterialLibraryImportDialog(string header, Dispatcher dispatcher) : base(header, dispatcher)
        {
        }

        /// <summary>
        /// Create and open a new MaterialLibraryImportDialog
        /// </summary>
        public static void ShowDialog(Window ownerWindow, Dispatcher dispatcher, string fileName, NamedPipeClientServerInformation serverInfo, MaterialLibraryManager libraryManager)
        {
            var dialog = new MaterialLibraryImportDialog(Resources.ImportingMaterialGroups, dispatcher);
            var window = new MaterialLibraryImportWindow()
            {
                DataContext = dialog,
                Owner = ownerWindow,
            };

            try
            {
                var file = new System.IO.FileInfo(fileName);
                var bytes = System.IO.File.ReadAllBytes(fileName);
                var action = new ImportLibraryAction(null, serverInfo, file.Extension, bytes, AppSettings.Default.SelectedImportOption, dialog);
                libraryManager.QueueAction(action);
                // The action is queued before ShowDialog because ShowDialog blocks until the
                // window closes.
                window.ShowDialog();
            }
            catch (Exception e)
            {
                // A missing or unreadable file, or a failure while queuing, ends here before the
                // window opens, and the message is shown as an error.
                UniformMessageBox.ShowError(e.Message, MessageBoxButton.OK);
            }
        }
    }
}
