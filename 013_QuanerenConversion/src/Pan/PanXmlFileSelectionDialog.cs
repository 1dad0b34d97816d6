/*
 * Asks the user to pick one XML file for a given pan file and returns its full path or null. The
 * dialog title shows the pan file's short name. If no start folder is given, the pan file's folder
 * is used.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using Quaneren.Conversion.Properties;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;

namespace Quaneren.Conversion.Pan
{
    public class PanXmlFileSelectionDialog
    {
        public static string Show(string panFileName, string initialDirectory)
        {
            if (string.IsNullOrWhiteSpace(initialDirectory))
            {
                initialDirectory = System.IO.Path.GetDirectoryName(panFileName);
            }
            var panFileShortName = System.IO.Path.GetFileName(panFileName);
            // Filter lists XML files, with the all-files entry placed last.
            var filter = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Last, false,
                new Dictionary<string, string[]> {{ CoreResources.XmlFiles, new string[] { ".xml" } } });
            var dlg = new OpenFileDialog
            {
                InitialDirectory = initialDirectory,
                Filter = filter,
                FilterIndex = 0,
                Multiselect = false,
                Title = string.Format(Resources.SelectXmlFileTitle, panFileShortName)
            };

            // Cancel returns null, and so does any exception from the dialog, but only after an
            // error message box has been shown.
            try
            {
                var result = dlg.ShowDialog();
                if (result == DialogResult.OK)
                {
                    return dlg.FileName;
                }
                return null;
            }
            catch
            {
                UniformMessageBox.ShowError(CoreResources.FileDialogCrashError, MessageBoxButton.OK);
                return null;
            }
        }
    }
}
