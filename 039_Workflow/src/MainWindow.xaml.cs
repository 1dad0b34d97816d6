/*
 * Main application window code-behind. It routes the Help command to the web help for the current
 * feature and saves the window's placement into the default app settings when a close goes ahead.
 * After closing, it lets its MainWindowContext clean up. It also opens the configuration and about
 * windows as modal dialogs owned by this window, each with a view model taken from the application
 * container.
 */
namespace Workflow {
    using System;
    using System.Windows.Input;
    using ActiproSoftware.Windows.Controls.Ribbon;
    using Quaneren.Common.UI;
    using Unity;

    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RibbonWindow {
        public MainWindow() {
            InitializeComponent();

            // With this binding, any Help command raised inside the window, such as F1, reaches
            // OnApplicationHelp.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnApplicationHelp));
        }

        private static void OnApplicationHelp(object sender, ExecutedRoutedEventArgs e) {
            Quaneren.Presentation.Core.Help.WebHelpManager.OpenCurrentFeatureHelpAddress();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            // When an earlier handler has already cancelled the close, the window stays open, so
            // its state is not saved.
            if (e.Cancel) {
                base.OnClosing(e);
                return;
            }

            AppUtilities.SaveWindowState(this, AppSettings.Default);
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e) {
            (DataContext as MainWindowContext)?.Cleanup();

            base.OnClosed(e);
        }

        private void ConfigurationMenuItem_Click(object sender, System.Windows.RoutedEventArgs e) {
            new Preferences.ConfigurationWindow {
                Owner = this,
                DataContext = Composition.ApplicationContainer.Default.Resolve<Preferences.Configuration.ConfigContext>()
            }.ShowDialog();
        }

        private void AboutMenuItem_Click(object sender, System.Windows.RoutedEventArgs e) {
            new Help.HelpWindow {
                Owner = this,
                DataContext = Composition.ApplicationContainer.Help
            }.ShowDialog();
        }

    }
}
