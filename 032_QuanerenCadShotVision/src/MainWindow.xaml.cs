/*
 * Code-behind for the main window. When a close goes ahead, it passes the default settings to
 * SetWindowState. After the window has closed, it runs the data context's Cleanup. On key down, it
 * swallows the F1 to F3 keys.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Quaneren.CadShotVision.Settings;
using Quaneren.Common.UI;
using Quaneren.Presentation.Core;

namespace Quaneren.CadShotVision
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Another Closing handler may already have cancelled the close; the window then stays
            // open and the settings are left alone.
            if (e.Cancel)
            {
                return;
            }

            this.SetWindowState(Settings.Settings.Default);
        }

        /// <summary>
        /// This runs only once the close is final. A data context that is null or not a
        /// MainWindowContext is skipped by the null-conditional call.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            (DataContext as MainWindowContext)?.Cleanup();
        }

        private static void TryActivateHelp(KeyEventArgs e)
        {
            if (e.Key >= Key.F1 && e.Key <= Key.F3)
            {
                switch (e.Key)
                {
                    case Key.F1:
                        break;
                    case Key.F2:
                        break;
                    case Key.F3:
                        break;
                }

                // Any of F1, F2 or F3 is marked handled, so the key press stops routing to later
                // handlers; every other key passes through untouched.
                e.Handled = true;
            }
        }

        private void MainWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            TryActivateHelp(e);
        }
    }
}
