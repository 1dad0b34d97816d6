/*
 * Exports the selected settings into a zip archive chosen by the user. The flow first takes the
 * selection from the export window, or from a default context when no window is wanted, and then
 * from a save dialog. Before copying, it makes sure the files exist on disk: it asks the material
 * library editor and server through their remote control pipes to save, and writes defaults
 * locally when a pipe request returns false. It also saves PatternSmith's own settings. Finally
 * each container's source file is copied into an archive entry. Any failure is logged, reported in
 * a message box and returned as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;
using Microsoft.Win32;
using MaterialLibraryEditorResources = Quaneren.MaterialLibrary.Editor.Properties.Resources;
using MaterialLibraryEditorAppSettings = Quaneren.MaterialLibrary.Editor.AppSettings;
using MaterialLibraryEditorApplicationContainer = Quaneren.MaterialLibrary.Editor.Composition.ApplicationContainer;
using MaterialLibraryServerAppSettings = Quaneren.MaterialLibrary.Server.AppSettings;
using MaterialLibraryServerApplicationContainer = Quaneren.MaterialLibrary.Server.Composition.ApplicationContainer;

namespace Quaneren.PatternSmith.Preferences.SettingsTransfer
{
    public sealed class ExportWindowContext : ImportExportWindowContext
    {
        #region methods

        public static bool ExportSettingsCreateArchive(Window preferenceWindow, bool showDialog)
        {
            // When showDialog is false, a new context with its default selections is used; a null
            // context means the export window was not confirmed.
            var context = showDialog ? ImportExportDialog.ShowExport(preferenceWindow) : new ExportWindowContext();

            if (context == null)
            {
                return false;
            }

            // Cancelling the save dialog also returns false, before any file is created.
            if (!ShowExportDialog(out string outputFilePath))
            {
                return false;
            }

            try
            {
                // FileMode.Create replaces an existing file of the chosen name. The archive is
                // disposed before the stream, so the zip's closing data is written while the
                // stream is still open.
                using (FileUtilities.OpenStreamResult stream = FileUtilities.CallabexOpenStream(outputFilePath, FileMode.Create, FileAccess.ReadWrite))
                using (var archive = new ZipArchive(stream.Stream, ZipArchiveMode.Create))
                {
                    // The editor's settings and its docking layout are both produced through the
                    // material library editor. When the pipe request returns false, missing
                    // settings are saved with defaults, and a missing docking layout file is
                    // written from the embedded release layout.
                    if (context.MaterialLibrarySettings || context.DockingLayoutSettings)
                    {
                        string applicationName = MaterialLibraryEditorApplicationContainer.ApplicationNameNoVersion;
                        string pipeName = MaterialLibraryEditorApplicationContainer.RemoteControlPipeName;
                        if (!RemoteControlPipe.SaveEnvironment(applicationName,
                                                               pipeName))
                        {
                            if (!MaterialLibraryEditorAppSettings.Exists)
                            {
                                MaterialLibraryEditorAppSettings.Default.Save();
                            }

                            string dockingLayoutPath = MaterialLibraryEditorApplicationContainer.DockingFile;
                            if (!File.Exists(dockingLayoutPath))
                            {
                                using (FileUtilities.OpenStreamResult dockingLayoutStream = FileUtilities.CallabexOpenStream(dockingLayoutPath, FileMode.Create, FileAccess.Write))
                                {
                                    var data = MaterialLibraryEditorResources.DockLayoutRelease;
                                    dockingLayoutStream.Stream.Write(data, 0, data.Length);
                                }
                            }
                        }
                    }

                    // The containers are built before the saves below, but the files they point to
                    // are only read in the loop after those saves, so the loop picks up the
                    // freshly written files.
                    List<FilePathContainer> containers = context.GenerateContainers();

                    // PatternSmith's settings are written, then SettingsManager is notified so
                    // that further settings get saved as well.
                    if (context.PatternSmithSettings)
                    {
                        AppSettings.Default.Save();
                        SettingsManager.OnPatternSmithSettingsSaveRequested();
                    }
                    // Same pipe-first approach as the editor, except that the server has no
                    // docking layout to create.
                    if (context.MaterialLibraryServerSettings)
                    {
                        string applicationName = MaterialLibraryServerApplicationContainer.ApplicationNameNoVersion;
                        string pipeName = MaterialLibraryServerApplicationContainer.RemoteControlPipeName;
                        if (!RemoteControlPipe.SaveEnvironment(applicationName,
                                                               pipeName))
                        {
                            if (!MaterialLibraryServerAppSettings.Exists)
                            {
                                MaterialLibraryServerAppSettings.Default.Save();
                            }
                        }
                    }
                    // Layouts are saved only when docking layout settings were selected.
                    if (context.DockingLayoutSettings) { SettingsManager.OnLayoutsSaveRequested(); }

                    foreach (FilePathContainer container in containers)
                    {
                        // Missing source files are skipped without notice, so the archive holds
                        // only the files that existed at this point.
                        if (!File.Exists(container.SourceFilePath))
                        {
                            continue;
                        }

                        string entryName = container.EntryName;
                        string fileName = container.SourceFilePath;
                        // Copies the file's contents into the archive under the container's entry
                        // name.
                        ZipFileExtensions.CreateEntryFromFile(archive, fileName, entryName);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception from opening, saving or writing ends the export here; the archive
                // file may already exist on disk, since this path does not delete it.
                Logger.LogException(exception);
                UniformMessageBox.ShowError(preferenceWindow, Resources.ExportSettingsFailedMessage, MessageBoxButton.OK);
                return false;
            }

            // Reached only after the archive and stream were disposed without error.
            UniformMessageBox.ShowInformation(preferenceWindow, Presentation.Core.Properties.Resources.SettingsExportSuccessful);
            return true;
        }

        /// <summary>
        /// The suggested name joins the export prefix, a yyyy-MM-dd_HH-mm-ss timestamp, the
        /// application name, the major version and the settings extension. The version part is
        /// empty when there is no entry assembly.
        /// </summary>
        private static bool ShowExportDialog(out string fileName)
        {
            var savefileDialog = new SaveFileDialog
            {
                Filter = Filter,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = string.Format("{0}-{1:yyyy-MM-dd_HH-mm-ss}-{2}{3}{4}", Resources.ExportSettingsFilePrefix, DateTime.Now, ApplicationContainer.ApplicationNameNoVersion, Assembly.GetEntryAssembly()?.GetName().Version.Major, PatternSmithSettingsExtension)
            };

            bool? result = savefileDialog.ShowDialog();

            // ShowDialog returns null or false on cancel; only true counts, and the out parameter
            // is still assigned an empty string.
            if (result != true)
            {
                fileName = string.Empty;
                return false;
            }

            fileName = savefileDialog.FileName;
            return true;
        }
        #endregion methods
    }
}
