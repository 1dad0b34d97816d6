/*
 * Code-behind for the main editor window: it binds the Help command to opening the online help. On
 * closing it saves the dock layout and window state unless the close was already cancelled. After
 * closing it lets its data context clean up.
 */
using Quaneren.Common.UI;
using Quaneren.Common.UI.About;
using Quaneren.Presentation.Core.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Quaneren.Presentation.Core;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class LibraryWindow
    {
        public LibraryWindow()
        {
            InitializeComponent();

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnApplicationHelpExecute));
        }

        private static void OnApplicationHelpExecute(object sender, ExecutedRoutedEventArgs e)
        {
            About.OpenWebAddress("https://help.vendor.example/docs/material-library/");
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // A cancelled close skips saving the layout and window state, but the base call still
            // runs.
            if (e.Cancel)
            {
                base.OnClosing(e);
                return;
            }
            
            Dock?.SaveLayout(false);
            AppUtilities.SaveWindowState(this, AppSettings.Default);

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            (DataContext as LibraryWindowContext)?.Cleanup();
            base.OnClosed(e);
        }
    }
}
