/*
 * Hosts the plugin's ribbon window. It sends the standard Help command to an external
 * documentation page. When the window closes, it saves the dock layout and window state and then
 * cleans up the context.
 */
using System.Windows;
using System.Windows.Input;
using Quaneren.Common.UI;
using Quaneren.Common.UI.About;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.DockingInterface;

namespace Plugin.Revolver
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : UniformRibbonWindow, IWindow
    {
        public MainWindow()
        {
            InitializeComponent();

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnApplicationHelpExecute)
            );
        }

        private static void OnApplicationHelpExecute(object sender, ExecutedRoutedEventArgs e)
        {
            About.OpenWebAddress("https://help.vendor.example/docs/revolver/");
        }

        /// <summary>
        /// The dock layout is saved before any check, so it is written even for a cancelled close
        /// or a foreign DataContext. Window state and Cleanup run only when the close goes ahead
        /// and DataContext is a MainWindowContext.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Dock?.SaveLayout();

            if (!(DataContext is MainWindowContext ctx)) return;

            if (e.Cancel == true) return;

            AppUtilities.SaveWindowState(this, ctx.Settings);
            ctx.Cleanup();
        }
    }
}
