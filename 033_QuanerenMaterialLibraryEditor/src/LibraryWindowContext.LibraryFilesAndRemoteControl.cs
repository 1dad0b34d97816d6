/*
 * Command handlers of the editor's main view model for library files, selection and layout, plus
 * handlers for save and reload requests from a remote control pipe. Library operations go through
 * ServerApi, and each call is skipped when it is null. Import and export send their request first,
 * then block on a modal progress dialog that closes when its cancel state changes. Commands are
 * created lazily on first access and cached in backing fields. Layout work goes through the
 * DockingManager resolved from the application container.
 */
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Editor.Composition;
using Quaneren.MaterialLibrary.Editor.Exporting;
using Quaneren.MaterialLibrary.Editor.Grouping;
using Quaneren.MaterialLibrary.Editor.Importing;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;
using Quaneren.MaterialLibrary.Editor.Properties;
using Quaneren.MaterialLibrary.Editor.Replacement;
using Quaneren.MaterialLibrary.Editor.WorkspaceManagement;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Unity;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class LibraryWindowContext : ObservableObject, IPanelContentHost, IScrollIntoViewDataContext
    {
        /// <summary>
        /// A unique object with no data, so it can only be matched by reference identity.
        /// </summary>
        public static readonly object PropertiesPanelType = new object();
        public static readonly string MaterialLibraryDragDropName = "MaterialLibraryDragDropName";

        private void EmptySpaceClicked()
        {
            // Pending material changes are confirmed before anything is deselected.
            ConfirmAnyMaterialChanges();
            MaterialCollection.ForEach(i => i.ChangeSelectionState(state: false));
            WorkspaceMaterialCollection.ForEach(i => i.ChangeSelectionState(state: false));
            ConsolidationContext.ClearItems();
            // The count is derived from the items' selection states, so its change is announced
            // here after every item is cleared.
            RaisePropertyChanged(() => SelectedMaterialCount);
        }

        /// <summary>
        /// The ?? assignment builds the command once and returns the same instance on later reads.
        /// </summary>
        public RelayCommand EmptySpaceClickedCommand => _emptySpaceClickedCommand ?? (_emptySpaceClickedCommand = new RelayCommand(EmptySpaceClicked));

        private void NewLibrary()
        {
            ServerApi?.ResetLibrary();
        }

        public RelayCommand NewLibraryCommand => _newLibraryCommand ?? (_newLibraryCommand = new RelayCommand(NewLibrary));

        private void OpenLibrary()
        {
            ServerApi?.OpenLibrary(null, false);
        }

        public RelayCommand OpenLibraryCommand => _openLibraryCommand ?? (_openLibraryCommand = new RelayCommand(OpenLibrary));

        private void _importProgressDialog_IsCanceledChanged(object sender, EventArgs e)
        {
            _importProgressDialog.CloseWindow();
        }

        private void Import()
        {
            if (ServerApi == null) { return; }

            // A computer name of "." or this machine's name means the server runs locally, so no
            // file is picked or read here: the call passes an empty extension and null bytes.
            if (ServerApi.Pipe.ClientServerInformation.ComputerName.Equals(".") || ServerApi.Pipe.ClientServerInformation.ComputerName.Equals(Environment.MachineName))
            {
                ServerApi.ImportLibrary(string.Empty, null, AppSettings.Default.SelectedImportOption);
                return;
            }

            // The filter lists library files, then files with the other two extensions, with an
            // all-files entry last. FilterIndex is 1-based, so 1 preselects the library filter.
            var openFileDialog = new OpenFileDialog
            {
                Title = Resources.ImportLibrary,
                Filter = FileUtilities.GetFileExtensionFilters(FileUtilities.AllFilesFilterPlacement.Last, true, new Dictionary<string, string[]>
                {
                    { Resources.MaterialLibraryFileFilterHeader, new []{ ".library" }},
                    { Resources.PatternSmith7LibraryFilterHeader, new []{ ".dat", ".bak" }}
                }),
                FilterIndex = 1,
                CheckFileExists = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
            };

            // ShowDialog returns a nullable bool, and only true means a file was chosen.
            var output = openFileDialog.ShowDialog();
            if (output == true)
            {
                try
                {
                    var fileInfo = new FileInfo(openFileDialog.FileName);
                    // The whole file is read into memory and sent as bytes, together with its
                    // extension, such as ".dat".
                    var bytes = File.ReadAllBytes(openFileDialog.FileName);
                    ServerApi.ImportLibrary(fileInfo.Extension, bytes, AppSettings.Default.SelectedImportOption);

                    // The progress dialog opens only after the import request is sent, and
                    // ShowDialog blocks until it closes.
                    _importProgressDialog = new ImportProgressDialog();
                    _importProgressDialog.IsCanceledChanged += _importProgressDialog_IsCanceledChanged;
                    _importProgressDialog.ShowDialog();
                }
                catch (Exception e)
                {
                    // A read or import failure shows its message, and no progress dialog opens.
                    UniformMessageBox.ShowError(e.Message);
                }
            }
        }

        public RelayCommand ImportCommand => _importCommand ?? (_importCommand = new RelayCommand(Import));

        private void _exportProgressDialog_IsCanceledChanged(object sender, EventArgs e)
        {
            _exportProgressDialog.CloseWindow();
        }

        private void Export()
        {
            var exportPaths = ExportDialog.ShowDialog(RootGroupItem);

            // A null result ends the export, and so does a request that does not export everything
            // and selects no paths.
            if (exportPaths == null || (exportPaths.IsExportingAll == false && !exportPaths.Paths.Any()))
            {
                return;
            }

            ServerApi?.GetDiscreteArchiveFile(new SendDiscreteArchiveData(exportPaths.Paths, true));

            _exportProgressDialog = new ExportProgressDialog();
            _exportProgressDialog.IsCanceledChanged += _exportProgressDialog_IsCanceledChanged;
            _exportProgressDialog.ShowDialog();
        }

        public RelayCommand ExportCommand => _exportCommand ?? (_exportCommand = new RelayCommand(Export));

        private static void ResetLayout()
        {
            // Static because it uses only the container's DockingManager, not instance state.
            ApplicationContainer.Default.Resolve<DockingManager>().ResetLayout();
        }
        public RelayCommand ResetLayoutCommand => _resetLayoutCommand ?? (_resetLayoutCommand = new RelayCommand(ResetLayout));

        private static void _remoteControlPipe_SaveEnvironmentRequested(object sender, SaveEnvironmentEventArgs e)
        {
            try
            {
                // Settings are saved before the layout, and IsSuccess turns true only after both
                // calls return without an exception.
                AppSettings.Default.Save();
                ApplicationContainer.Default.Resolve<DockingManager>().SaveLayout();
                e.IsSuccess = true;
            }
            catch (Exception)
            {
            }
        }

        private void _remoteControlPipe_ReloadEnvironmentRequested(object sender, EventArgs e)
        {
            try
            {
                // Settings are reloaded before the layout is reloaded.
                AppSettings.Default.Reload();
                ApplicationContainer.Default.Resolve<DockingManager>().ReloadLayout();
                RaisePropertyChanged();
            }
            catch (Exception)
            {
            }
        }
    }
}
