/*
 * Opens a modal progress window over the application's main window for an optimization run. The
 * caller supplies a factory that receives the new dialog and returns the action to queue.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.Presentation.Core;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// A dialog for handling material library optimization
    /// </summary>
    public class MaterialLibraryOptimizationDialog : ProcessNotificationDialogBase
    {
        public MaterialLibraryOptimizationDialog(Dispatcher dispatcher) : base(string.Empty, dispatcher)
        {
        }

        /// <summary>
        /// Create and open a new optimization dialog
        /// </summary>
        public static void ShowDialog(MaterialLibraryManager libraryManager, Func<MaterialLibraryOptimizationDialog, MaterialLibraryAction> actionFunction)
        {
            var dialog = new MaterialLibraryOptimizationDialog(Application.Current.Dispatcher);
            var window = new MaterialLibraryOptimizationWindow()
            {
                DataContext = dialog,
                Owner = Application.Current.MainWindow
            };

            try
            {
                // The action is queued first, since ShowDialog blocks until the window closes. An
                // exception from the factory or the queue is shown as an error, and the window
                // never opens.
                libraryManager.QueueAction(actionFunction.Invoke(dialog));
                window.ShowDialog();
            }
            catch (Exception e)
            {
                UniformMessageBox.ShowError(e.Message, MessageBoxButton.OK);
            }
        }
    }
}
