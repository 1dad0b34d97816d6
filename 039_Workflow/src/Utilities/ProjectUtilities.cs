/*
 * Loads project files for the UI and works out where product files live. LoadProject returns null
 * when the file is missing, when loading installed fonts, or when loading fails, so callers must
 * handle null. GetProductPath creates the product folder from the current config on demand before
 * building the .wprod path.
 */
namespace Workflow.Utilities {
    using System;
    using System.IO;
    using Quaneren.Conversion.Project;
    using Quaneren.Common.UI.Security;
    using Quaneren.Core;
    using Quaneren.Core.IO;
    using Quaneren.Core.Logging;
    using Quaneren.Core.Plotting;
    using Quaneren.Presentation.Core;
    using Quaneren.Presentation.Core.Data;
    using Composition;
    using Crashing;
    using Data.Configuration;
    using Properties;
    using Security;

    public static class ProjectUtilities {
        public static PresentationProject LoadProject(string path, ToolCollection toolCollection) {
            if (!File.Exists(path)) return null;

            try {
                LoadAsProjectResults results = ProjectFileUtility.LoadAsProject(path, false, toolCollection, AppSettings.Default.DefaultPlotterLength);
                // Once fonts have been installed, the user is told, ProcessLauncher.Open is called
                // and the main window closes, so no project is returned.
                if (results.FontResult == InstallFontResult.Installed) {
                    UniformMessageBox.ShowInformation(Rights.Management.ReplaceAppTag(Resources.FontsInstalledAppWillRestart));
                    ProcessLauncher.Open();
                    ApplicationContainer.MainWindow.Close();
                    return null;
                }

                // Projects altered during load are written back to the same path so the file
                // matches what was loaded.
                if (results.Project.CriticalChangesMadeOnLoad()) {
                    ProjectFileUtility.SaveAsProject(path, results.Project, ApplicationContainer.LogHelper, false, null);
                }

                return results.Project;
            } catch (Exception ex) {
                Logger.LogException(ex);
                UniformMessageBox.ShowError(ApplicationContainer.MainWindow, Resources.CouldNotLoadFile);
            }

            return null;
        }

        public static string GetProductPath(string productId) {
            Config config = ApplicationContainer.Config.GetConfig();
            string productDirectory = config.ProductIdPath;

            if (!Directory.Exists(productDirectory)) {
                CommonFolderAccess.CreateFolders(productDirectory);
            }

            return Path.Combine(productDirectory, productId + ".wprod");
        }
    }
}
