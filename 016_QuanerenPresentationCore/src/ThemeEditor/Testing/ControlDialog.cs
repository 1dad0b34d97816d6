/*
 * Opens the control test window for a project. It builds a ControlWindowContext, sets it as the
 * window's data context, centers the window on screen and shows it with Show, so the call returns
 * without waiting for the window to close.
 */
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Core.ThemeEditor.Testing
{
    public static class ControlDialog
    {
        public static void ShowDialog(ProjectDefinition projectDefinition)
        {
            // Create context
            var context = new ControlWindowContext(projectDefinition);

            // Create window and assign context
            var window = new ControlWindow {DataContext = context, WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen};

            // Show window
            window.Show();
        }
    }
}
