/*
 * Opens the theme editor as a modeless window whose context is built from the running application,
 * and offers a lazily created Shift+F12 command for it. Closing the editor cleans up its context.
 * Closing an optional owner window also closes the editor.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Command;

namespace Quaneren.Presentation.Core.ThemeEditor
{
    public static class ThemeEditorDialog
    {
        private static GestureCommand<Window> _showCommand;

        /// <summary>
        /// Assumes DataContext is the ThemeEditorContext that Show assigned, or the cast throws.
        /// </summary>
        private static void Window_Closed(object sender, System.EventArgs e)
        {
            var window = (Window)sender;
            ((ThemeEditorContext)window.DataContext).Cleanup();
        }

        public static void Show(Window ownerWindow = null)
        {
            // A host that registered no resource key containers gets this library's own keys.
            ThemeEditorManager.ContainerTypes ??= new ReadOnlyCollection<Type>(new[] { typeof(Themes.AssetResourceKeys) });
            var context = new ThemeEditorContext(Application.Current);
            var editor = new ThemeEditorWindow { DataContext = context };
            editor.Closed += Window_Closed;
            editor.Show();
            if (ownerWindow != null)
            {
                // Closing the owner closes the editor, which raises Closed and so runs Cleanup
                // through Window_Closed.
                ownerWindow.Closed += (s, e) => editor.Close();
            }
        }

        public static GestureCommand<Window> ShowCommand
        {
            get
            {
                return _showCommand ?? (_showCommand = new GestureCommand<Window>(
                    Show,
                    Key.F12,
                    ModifierKeys.Shift,
                    MouseAction.None));
            }
        }
    }
}
