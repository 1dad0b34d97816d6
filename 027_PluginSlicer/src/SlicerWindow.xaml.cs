/*
 * Window for the slicer. The constructor binds the Help command to open the help page. The closing
 * handler saves the dock layout and the window state into the context's settings, then calls the
 * context's Cleanup. IWindow.Close forwards to the window's own Close.
 */
using Quaneren.Common.UI;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Help;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Plugin.Slicer {
    public partial class SlicerWindow : UniformRibbonWindow, IWindow {

        public SlicerWindow() {
            InitializeComponent();

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnApplicationHelpExecute));
        }

        // Opens the help website
        private static void OnApplicationHelpExecute(object sender, ExecutedRoutedEventArgs e) {
            WebHelpManager.OpenWebAddress("https://help.vendor.example/docs/slicer/");
        }

        /// <summary>
        /// This is called when the window is closing
        /// </summary>
        private void SlicerWindow_Closing(object sender, CancelEventArgs e) {

            // Save layout
            Dock?.SaveLayout();

            // SlicerDialog sets DataContext to a SlicerWindowContext; with any other DataContext,
            // or none, the as-cast gives null and saving and cleanup are skipped.
            var context = DataContext as SlicerWindowContext;
            if (context != null) {

                AppUtilities.SaveWindowState(this, context.Settings);

                context?.Cleanup();
            }
        }

        void IWindow.Close() {
            Close();
        }
    }

}
