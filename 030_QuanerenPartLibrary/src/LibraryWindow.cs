/*
 * Part library window whose close handler, unless a close was already cancelled, saves the dock
 * layout, window state, settings and library preferences, then cleans up its context.
 */
using System.ComponentModel;
using System.Windows.Input;
using Quaneren.Common.UI;
using Quaneren.Core.Entities.Parts;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Interaction logic for LibraryWindow.xaml
    /// </summary>
    public partial class LibraryWindow : UniformRibbonWindow, IWindow
    {
        public LibraryWindow()
        {
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnApplicationHelpExecute));
        }


        private static void OnApplicationHelpExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Do nothing
        }


        private void LibraryWindow_Closing(object sender, CancelEventArgs e)
        {
            // A cancelled close must persist nothing, since the window stays open.
            if (e.Cancel) return;

            Dock?.SaveLayout();

            // Window state goes into the settings object first so the following save writes it.
            this.SetWindowState(AppSettings.Default);
            AppSettings.Default.Save();
            // The units new parts take are kept with the library preferences.
            LibraryPreferences.Default.Save();
            (DataContext as LibraryWindowContext)?.Cleanup();
        }
    }
}
