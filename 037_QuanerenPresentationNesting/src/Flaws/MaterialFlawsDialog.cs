/*
 * Opens the material flaws editor as a modal window owned by the application's main window, bound
 * to a new MaterialFlaws view model.
 */
using Quaneren.Presentation.Core.Data;
using System.Windows;

namespace Quaneren.Presentation.Nesting.Flaws
{
    public static class MaterialFlawsDialog
    {
        public static bool Show(NestEditor editor, IPresentationSettingsSource settingsSource)
        {
            var dataContext = new MaterialFlaws(editor, settingsSource);

            var window = new MaterialFlawsWindow
            {
                DataContext = dataContext,
                Owner = Application.Current.MainWindow
            };

            // ShowDialog returns a nullable bool, and a null result is reported as false.
            return window.ShowDialog() ?? false;
        }
    }
}
