/*
 * Opens the export or import window modally, with a new context as its DataContext, and returns
 * that context only when the window's dialog result is true. Otherwise it returns null, which
 * callers treat as cancellation.
 */
using System.IO.Compression;
using System.Windows;

namespace Quaneren.PatternSmith.Preferences.SettingsTransfer
{
    public static class ImportExportDialog
    {
        public static ExportWindowContext ShowExport(Window ownerWindow)
        {
            var windowContext = new ExportWindowContext();

            var openFileDialog = new ExportWindow
            {
                Owner = ownerWindow,
                DataContext = windowContext
            };

            bool? result = openFileDialog.ShowDialog();

            if (result == true)
            {
                return windowContext;
            }

            return null;
        }

        public static ImportWindowContext ShowImport(ZipArchive archive, Window ownerWindow)
        {
            // The import context is built from the archive before the window opens, so its data is
            // already in place when the window binds to it.
            var windowContext = new ImportWindowContext(archive);

            var openFileDialog = new ImportWindow
            {
                Owner = ownerWindow,
                DataContext = windowContext
            };

            bool? result = openFileDialog.ShowDialog();

            if (result == true)
            {
                return windowContext;
            }

            return null;
        }
    }
}
