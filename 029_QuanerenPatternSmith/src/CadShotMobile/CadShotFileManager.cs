/*
 * Keeps a newest-first list of CadShot files found in the CadShot Mobile and CadShot Vision output
 * folders, and tracks which of them the user has opened from that list. The constructor prunes
 * stale preview folders, reads the saved loaded-file list, starts one FileSystemWatcher per
 * distinct output folder and fills CadShotItems. After that, watcher events and output-folder
 * changes edit the same collection on the UI dispatcher. Item commands created in MakeCadShotItem
 * route back here to open, preview or delete files, and _loadedFiles, _previewCache and
 * CadShotProjectPreview are kept in step with the collection. Cleanup writes _loadedFiles back to
 * LoadedItems.txt for the next session.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.CommandWpf;
using Unity;
using Quaneren.Common.UI.CadShotMobile;
using Quaneren.Common.UI.CadShotVision;
using Quaneren.Core.IO;
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.MarkupExtensions;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.ProjectEditing;

namespace Quaneren.PatternSmith.CadShotMobile
{
    public class CadShotFileManager : Quaneren.Core.ObservableObject, System.IServiceProvider
    {
        /// <summary>
        /// Written as the first line of LoadedItems.txt; a file whose first line differs is
        /// discarded whole by BuildLoadedItemsList.
        /// </summary>
        private const int LoadedItemsFileVersion = 2;

        /// <summary>
        /// Lives inside the preview cache folder; CleanCache deletes only subfolders and JPEG files
        /// there, so this text file survives cleaning.
        /// </summary>
        public static readonly string LoadedItemsPath = Path.Combine(ApplicationContainer.CadShotMobilePreviewPath, "LoadedItems.txt");

        /// <summary>
        /// Evaluated once when the manager is built, not on each read.
        /// </summary>
        public bool IsCadShotMobileInstalled { get; } = Quaneren.Common.UI.CadShotMobile.CadShotMobileServerUtility.IsCadShotMobileInstalled();

        public RecentItemCollection CadShotItems { get; } = new RecentItemCollection();

        /// <summary>
        /// Order matters: both output directories must be set before BuildLoadedItemsList, because
        /// it filters paths with IsInOutputDirectory, and _loadedFiles must exist before AddFiles,
        /// because MakeCadShotItem reads it to set HasBeenLoaded.
        /// </summary>
        public CadShotFileManager(Quaneren.Presentation.Core.FileSystem.IRecentItemHost host)
        {
            _host = host;
            _documentManager = ApplicationContainer.Default.Resolve<DocumentManager>();
            _cadShotMobileOutputDirectory = Quaneren.Common.UI.CadShotMobile.CadShotMobileOutputManager.GetOutputDirectory();
            Quaneren.Common.UI.CadShotMobile.CadShotMobileOutputManager.OutputDirectoryChanged += CadShotMobileOutputManager_OutputDirectoryChanged;
            _cadShotVisionOutputDirectory = Quaneren.Common.UI.CadShotVision.CadShotVisionOutputManager.GetOutputDirectory();
            Quaneren.Common.UI.CadShotVision.CadShotVisionOutputManager.OutputDirectoryChanged += CadShotVisionOutputManager_OutputDirectoryChanged;
            // Prunes cached previews whose .CadShot source no longer exists, before any list is
            // built.
            CleanCache(_cadShotMobileOutputDirectory);
            CleanCache(_cadShotVisionOutputDirectory);
            _loadedFiles = BuildLoadedItemsList();
            // MakeNewWatcher returns null for a missing folder; RegisterWatcherEvents ignores
            // null.
            _cadShotMobileDirectoryWatcher = MakeNewWatcher(_cadShotMobileOutputDirectory);
            RegisterWatcherEvents(_cadShotMobileDirectoryWatcher, true);

            // When both tools write to the same folder only one watcher is made; a second watcher
            // there would raise Created twice and insert every new file twice.
            if (_cadShotVisionOutputDirectory != _cadShotMobileOutputDirectory)
            {
                _cadShotVisionDirectoryWatcher = MakeNewWatcher(_cadShotVisionOutputDirectory);
                RegisterWatcherEvents(_cadShotVisionDirectoryWatcher, true);
            }

            // The collection handler is attached only after the initial fill, so it is not run
            // once per loaded file.
            AddFiles();
            CadShotItems.CollectionChanged += CadShotItems_CollectionChanged;
        }

        /// <summary>
        /// Detaches from the static output-manager events, which would otherwise keep this instance
        /// reachable, then persists the loaded list.
        /// </summary>
        public override void Cleanup()
        {
            Quaneren.Common.UI.CadShotMobile.CadShotMobileOutputManager.OutputDirectoryChanged -= CadShotMobileOutputManager_OutputDirectoryChanged;
            Quaneren.Common.UI.CadShotVision.CadShotVisionOutputManager.OutputDirectoryChanged -= CadShotVisionOutputManager_OutputDirectoryChanged;
            CadShotItems.CollectionChanged -= CadShotItems_CollectionChanged;
            SaveLoadedItems();
            RegisterWatcherEvents(_cadShotMobileDirectoryWatcher, false);
            RegisterWatcherEvents(_cadShotVisionDirectoryWatcher, false);
        }

        /// <summary>
        /// Drives the enabled state of LoadLastCadShotCommand through CanLoadLastCadShot.
        /// </summary>
        public bool HasCadShotFiles => CadShotItems.Any();

        private CadShotFilePreview _cadShotProjectPreview;

        public CadShotFilePreview CadShotProjectPreview
        {
            get => _cadShotProjectPreview;
            set => Set(() => CadShotProjectPreview, ref _cadShotProjectPreview, value);
        }

        private string _searchString;

        /// <summary>
        /// The value is also pushed into CadShotItems, which does the filtering.
        /// </summary>
        public string SearchString
        {
            get => _searchString;
            set
            {
                Set(() => SearchString, ref _searchString, value);
                CadShotItems.SearchString = value;
            }
        }

        private RelayCommand _clearSearchStringCommand = null;

        public RelayCommand ClearSearchStringCommand
        {
            get
            {
                if (_clearSearchStringCommand == null)
                {
                    _clearSearchStringCommand = new RelayCommand(ClearSearchString, CanClearSearchString);
                }
                return _clearSearchStringCommand;
            }
        }

        private void ClearSearchString()
        {
            SearchString = null;
        }

        /// <summary>
        /// A whitespace-only search counts as already clear, so the command stays disabled.
        /// </summary>
        private bool CanClearSearchString()
        {
            return !string.IsNullOrWhiteSpace(SearchString);
        }

        /// <summary>
        /// Uses the first item, which is the newest because AddFiles sorts by creation time
        /// descending and watcher inserts go to index 0; an image item gets the background tool
        /// icon.
        /// </summary>
        public BitmapImage LoadLastCadShotIcon
        {
            get
            {
                if (CadShotItems.FirstOrDefault() is CadShotItem cadShotItem)
                {
                    string icon = cadShotItem.IsImage ? "BackgroundTool" : "CadShot";
                    // Passes this manager as the IServiceProvider; GetService supplies nothing.
                    return BindImageExtension.Get(icon, 16, 16, this) as BitmapImage;
                }
                else
                    return BindImageExtension.Get("CadShot", 16, 16, this) as BitmapImage;
            }
        }

        /// <summary>
        /// Rechecks the can-execute rule since the command may be invoked directly.
        /// </summary>
        private void LoadLastCadShot()
        {
            if (!CanLoadLastCadShot())
                return;

            OpenFromCommand(CadShotItems.First());
        }

        private bool CanLoadLastCadShot()
        {
            // Loading is blocked while the active project is being edited in an external editor.
            if (_documentManager.ActiveDocument is ProjectDocument projectDoc && projectDoc.EditingMode == EditingMode.UsingExternalEditor)
                return false;

            return HasCadShotFiles;
        }

        private RelayCommand _loadLastCadShotCommand = null;

        public RelayCommand LoadLastCadShotCommand
        {
            get
            {
                if (_loadLastCadShotCommand == null)
                {
                    _loadLastCadShotCommand = new RelayCommand(LoadLastCadShot, CanLoadLastCadShot);
                }
                return _loadLastCadShotCommand;
            }
        }

        public bool HasUnloadedFiles => GetUnloadedCadShotFileCount() > 0;

        /// <summary>
        /// The resource string is formatted with the unloaded count, for example 3 when three
        /// listed files are not yet loaded.
        /// </summary>
        public string UnloadedFilesToolTip => string.Format(Quaneren.Presentation.Core.Properties.ToolTips.UnloadedFiles, GetUnloadedCadShotFileCount());

        /// <summary>
        /// These two properties are computed, so they must be raised by hand after any change to
        /// CadShotItems or _loadedFiles; the event serves listeners outside bindings.
        /// </summary>
        private void RaiseUnloadedFilesProperties()
        {
            RaisePropertyChanged(() => HasUnloadedFiles);
            RaisePropertyChanged(() => UnloadedFilesToolTip);
            UnloadedFilesChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler UnloadedFilesChanged;

        /// <summary>
        /// Tells how many cad shot files are currently in directories not flagged as loaded.
        /// </summary>
        public int GetUnloadedCadShotFileCount()
        {
            // Without this guard an empty list with saved entries would give a negative count, for
            // example 0 items and 2 loaded paths would yield -2.
            if (!CadShotItems.Any())
                return 0;

            // Five listed items with two loaded paths gives 3.
            return CadShotItems.Count - _loadedFiles.Count;
        }

        /// <summary>
        /// Appends items without clearing first; callers that rebuild call ClearAllItems before
        /// this.
        /// </summary>
        private void AddFiles()
        {
            IList<string> files;
            try
            {
                // Distinct removes duplicates when both tools share one folder and each
                // enumeration returns the same paths.
                files = GetCadShotFiles(_cadShotMobileOutputDirectory)
                    .Concat(GetCadShotFiles(_cadShotVisionOutputDirectory)).Distinct().ToList();
            }
            catch
            {
                // If the folder is missing or an error occurs, just stop here
                return;
            }

            // Newest creation time first; files with other extensions are skipped.
            foreach (string file in files.OrderByDescending(File.GetCreationTime))
            {
                if (FileUtilities.HasExtension(file, ".cadshot"))
                {
                    CadShotItems.Add(MakeCadShotItem(file, isImage: false));
                }
                else if (FileUtilities.HasExtension(file, ".cadshotimage") || FileUtilities.HasJpgExtension(file))
                {
                    CadShotItems.Add(MakeCadShotItem(file, isImage: true));
                }
            }
        }

        /// <summary>
        /// Both properties depend on the collection contents; the unloaded properties are raised
        /// separately by callers.
        /// </summary>
        private void CadShotItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => HasCadShotFiles);
            RaisePropertyChanged(() => LoadLastCadShotIcon);
        }

        /// <summary>
        /// Rebuilds the list when the Mobile output folder moves; the Vision handler below mirrors
        /// this with the roles swapped.
        /// </summary>
        private void CadShotMobileOutputManager_OutputDirectoryChanged(object sender, EventArgs e)
        {
            _cadShotMobileOutputDirectory = Quaneren.Common.UI.CadShotMobile.CadShotMobileOutputManager.GetOutputDirectory();

            // The collection and watchers are changed on the UI thread, and Invoke waits for that
            // work to finish.
            Application.Current.Dispatcher.Invoke(() =>
            {
                RegisterWatcherEvents(_cadShotMobileDirectoryWatcher, false);
                // With distinct folders each needs a watcher; the Vision watcher may be null if it
                // had been dropped while the folders were equal.
                if (_cadShotMobileOutputDirectory != _cadShotVisionOutputDirectory)
                {
                    _cadShotMobileDirectoryWatcher = MakeNewWatcher(_cadShotMobileOutputDirectory);
                    RegisterWatcherEvents(_cadShotMobileDirectoryWatcher, true);
                    if (_cadShotVisionDirectoryWatcher == null)
                    {
                        _cadShotVisionDirectoryWatcher = MakeNewWatcher(_cadShotVisionOutputDirectory);
                        RegisterWatcherEvents(_cadShotVisionDirectoryWatcher, true);
                    }
                }
                else
                {
                    // The folders now match, so the Vision watcher alone covers the shared folder.
                    _cadShotMobileDirectoryWatcher = null;
                }
                // Clearing also empties _loadedFiles, so every rebuilt item starts with
                // HasBeenLoaded false.
                ClearAllItems();
                AddFiles();
                RaiseUnloadedFilesProperties();
            });
        }

        private void CadShotVisionOutputManager_OutputDirectoryChanged(object sender, EventArgs e)
        {
            _cadShotVisionOutputDirectory = Quaneren.Common.UI.CadShotVision.CadShotVisionOutputManager.GetOutputDirectory();

            Application.Current.Dispatcher.Invoke(() =>
            {
                RegisterWatcherEvents(_cadShotVisionDirectoryWatcher, false);
                if (_cadShotMobileOutputDirectory != _cadShotVisionOutputDirectory)
                {
                    _cadShotVisionDirectoryWatcher = MakeNewWatcher(_cadShotVisionOutputDirectory);
                    RegisterWatcherEvents(_cadShotVisionDirectoryWatcher, true);
                    if (_cadShotMobileDirectoryWatcher == null)
                    {
                        _cadShotMobileDirectoryWatcher = MakeNewWatcher(_cadShotMobileOutputDirectory);
                        RegisterWatcherEvents(_cadShotMobileDirectoryWatcher, true);
                    }
                }
                else
                {
                    _cadShotVisionDirectoryWatcher = null;
                }
                ClearAllItems();
                AddFiles();
                RaiseUnloadedFilesProperties();
            });
        }

        /// <summary>
        /// Resets every piece of state tied to the listed files, including the shown preview.
        /// </summary>
        private void ClearAllItems()
        {
            CadShotItems.Clear();
            _previewCache.Clear();
            _loadedFiles.Clear();
            CadShotProjectPreview = null;
        }

        /// <summary>
        /// Expected format: a version line, then one full path per line; blank lines are skipped.
        /// For example "2", "C:\Out\a.cadshot" keeps that path only if the file exists and C:\Out
        /// is a current output folder.
        /// </summary>
        private List<string> BuildLoadedItemsList()
        {
            // A missing or empty file yields an empty list.
            if (!File.Exists(LoadedItemsPath))
                return new List<string>();
            var rv = new List<string>();
            bool topLine = true;
            using (var openStream = FileUtilities.CallabexOpenStream(LoadedItemsPath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                using (var reader = new StreamReader(openStream.Stream))
                {
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        if (!String.IsNullOrWhiteSpace(line))
                        {
                            if (topLine)
                            {
                                int version;
                                // A non-numeric or different version discards all entries, not
                                // just the header.
                                if (!int.TryParse(line, out version) || version != LoadedItemsFileVersion)
                                    return new List<string>();
                                topLine = false;
                            }
                            else
                            {
                                if (File.Exists(line) && IsInOutputDirectory(line))
                                    rv.Add(line);
                            }
                        }
                    }
                }
            }
            return rv;
        }

        /// <summary>
        /// FileMode.Create truncates, so the file holds exactly the current version line plus
        /// _loadedFiles.
        /// </summary>
        private void SaveLoadedItems()
        {
            using (var openStream = FileUtilities.CallabexOpenStream(LoadedItemsPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (var writer = new StreamWriter(openStream.Stream))
                {
                    writer.WriteLine(LoadedItemsFileVersion);
                    foreach (var item in _loadedFiles)
                    {
                        writer.WriteLine(item);
                    }

                }
            }
        }

        /// <summary>
        /// Implemented only so the manager can be passed to BindImageExtension.Get; every request
        /// returns null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return null;
        }

        private RelayCommand _openCadShotMobileFileCommand = null;

        public RelayCommand OpenCadShotMobileFileCommand
        {
            get
            {
                if (_openCadShotMobileFileCommand == null)
                {
                    _openCadShotMobileFileCommand = new RelayCommand(OpenCadShotMobileFile);
                }
                return _openCadShotMobileFileCommand;
            }
        }

        private void OpenCadShotMobileFile()
        {
            OpenFile(_cadShotMobileOutputDirectory, CadShotMobileConstants.CadShotCommonDocumentsPath);
        }

        private RelayCommand _openCadShotVisionFileCommand = null;

        public RelayCommand OpenCadShotVisionFileCommand
        {
            get
            {
                if (_openCadShotVisionFileCommand == null)
                {
                    _openCadShotVisionFileCommand = new RelayCommand(OpenCadShotVisionFile);
                }
                return _openCadShotVisionFileCommand;
            }
        }

        private void OpenCadShotVisionFile()
        {
            OpenFile(_cadShotVisionOutputDirectory, CadShotVisionConstants.CadShotCommonDocumentsPath);
        }

        /// <summary>
        /// Lets the user pick any CadShot or image file; the picked file is opened but not added to
        /// CadShotItems or to the loaded list.
        /// </summary>
        private void OpenFile(string initialDirectory, string defaultDirectory)
        {
            var openType = FileUtilities.AllFilesFilterPlacement.Last;
            bool anyFilter = false;
            // The first filter covers both file kinds and the second only image kinds; the
            // all-files entry is placed last.
            var filter = FileUtilities.GetFileExtensionFilters(openType, anyFilter, new Dictionary<string, string[]>
            {
                { Quaneren.Presentation.Core.Properties.Resources.FileFilterCadShot, new[] { ".CadShot", ".CadShotImage", ".jpg", ".jpeg" } },
                { Quaneren.Presentation.Core.Properties.Resources.FileFilterCadShotImage, new[] { ".CadShotImage", ".jpg", ".jpeg" } }
            });

            // FilterIndex is restored from settings so the dialog reopens on the last chosen
            // filter.
            var openFileDialog = new System.Windows.Forms.OpenFileDialog()
            {
                InitialDirectory = FileUtilities.ValidateInitialDirectory(initialDirectory, defaultDirectory),
                Filter = filter,
                FilterIndex = AppSettings.Default.OpenCadShotFileFilter,
                Multiselect = false
            };

            var result = openFileDialog.ShowDialog();
            // Saved even when the dialog is cancelled.
            AppSettings.Default.OpenCadShotFileFilter = openFileDialog.FilterIndex;

            if (result != System.Windows.Forms.DialogResult.OK || openFileDialog.FileNames.Length != 1)
                return;

            // Anything not ending in .cadshot, including other extensions allowed by an all-files
            // filter, is treated as an image.
            var item = MakeCadShotItem(openFileDialog.FileName, IsImageFile(openFileDialog.FileName));
            Open(item, fromOpenFileDialog: true);
        }

        /// <summary>
        /// After confirmation, deletes every listed file from disk and then clears all state;
        /// Deleted events from the watchers later find no item and return.
        /// </summary>
        private void RemoveAll()
        {
            if (UniformMessageBox.ShowConfirmation(owner: ApplicationContainer.MainWindow,
                                                   messageBoxText: Quaneren.PatternSmith.Properties.Resources.RemoveAllCadShotItemsConfirmation,
                                                   button: System.Windows.MessageBoxButton.YesNo) !=
                                                   System.Windows.MessageBoxResult.Yes)
                return;

            foreach (var item in CadShotItems)
            {
                Quaneren.Core.IO.FileUtilities.DeleteFile(item.FileName);
            }
            ClearAllItems();
            RaiseUnloadedFilesProperties();
        }

        /// <summary>
        /// Iterates backwards so removing an item does not shift the indices still to visit.
        /// </summary>
        private void RemoveAllButCurrent(RecentItem itemToKeep)
        {
            if (UniformMessageBox.ShowConfirmation(owner: ApplicationContainer.MainWindow,
                                                   messageBoxText: string.Format(Quaneren.PatternSmith.Properties.Resources.RemoveAllButThisCadShotItemConfirmation, itemToKeep.Name),
                                                   button: System.Windows.MessageBoxButton.YesNo) !=
                                                  System.Windows.MessageBoxResult.Yes)
                return;
            try
            {
                for (int i = CadShotItems.Count - 1; i >= 0; i--)
                {
                    var item = CadShotItems[i];
                    if (item == itemToKeep)
                        continue;
                    // Removed from the list before the file is deleted, so the watcher's Deleted
                    // event finds nothing to remove.
                    RemoveItemFromList(item);
                    FileUtilities.DeleteFile(item.FileName);
                }
            }
            catch
            {
                // Any failure stops the loop; items handled before it stay removed.
                UniformMessageBox.ShowError(Quaneren.PatternSmith.Properties.Resources.RemoveFilesError);
            }
            finally
            {
                RaiseUnloadedFilesProperties();
            }
        }

        /// <summary>
        /// Same order as RemoveAllButCurrent: list entry first, then the file on disk.
        /// </summary>
        private void Remove(RecentItem item)
        {
            if (UniformMessageBox.ShowConfirmation(owner: ApplicationContainer.MainWindow,
                                                   messageBoxText: string.Format(Quaneren.PatternSmith.Properties.Resources.RemoveCadShotItemConfirmation, item.Name),
                                                   button: System.Windows.MessageBoxButton.YesNo) !=
                                                  System.Windows.MessageBoxResult.Yes)
                return;
            try
            {
                RemoveItemFromList(item);
                FileUtilities.DeleteFile(item.FileName);
            }
            catch
            {
                UniformMessageBox.ShowError(Quaneren.PatternSmith.Properties.Resources.FileRemoveError);
            }
            finally
            {
                RaiseUnloadedFilesProperties();
            }
        }

        /// <summary>
        /// Clears the shown preview whichever item was removed, and drops that item's cached
        /// preview.
        /// </summary>
        private void RemoveItemFromList(RecentItem item)
        {
            CadShotItems.Remove(item);
            CadShotProjectPreview = null;
            _previewCache.Remove(item.FileName);
            // Only output-folder paths are ever stored in _loadedFiles, so other paths are
            // skipped.
            if (IsInOutputDirectory(item.FileName))
                _loadedFiles.Remove(item.FileName);
        }

        /// <summary>
        /// Compares the parent folder with each output folder as exact ordinal strings; a
        /// difference only in letter case or a trailing separator does not match.
        /// </summary>
        private bool IsInOutputDirectory(string fileName)
        {
            string fileDir = Path.GetDirectoryName(fileName);
            if (string.IsNullOrEmpty(fileDir))
                return false;
            return fileDir.Equals(_cadShotMobileOutputDirectory) || fileDir.Equals(_cadShotVisionOutputDirectory);
        }

        /// <summary>
        /// Only opens started from the list count as loaded; the check on Contains keeps duplicates
        /// out of _loadedFiles.
        /// </summary>
        private void Open(CadShotItem item, bool fromOpenFileDialog)
        {
            if (!fromOpenFileDialog && !_loadedFiles.Contains(item.FileName))
            {
                item.HasBeenLoaded = true;
                _loadedFiles.Add(item.FileName);
                RaiseUnloadedFilesProperties();
            }
            // The host decides whether the file can be opened; when it cannot, the item may still
            // have been marked loaded.
            if (_host.CanOpenFile(item.FileName))
                _host.OpenFile(item.FileName);
        }

        /// <summary>
        /// The cast holds because every list item is built by MakeCadShotItem.
        /// </summary>
        private void OpenFromCommand(RecentItem item)
        {
            Open((CadShotItem)item, fromOpenFileDialog: false);
        }

        /// <summary>
        /// Returns every top-level file; filtering by extension happens in the callers.
        /// </summary>
        private static IEnumerable<string> GetCadShotFiles(string directory)
        {
            if (!Directory.Exists(directory))
                return Enumerable.Empty<string>();
            return Directory.EnumerateFiles(directory, "*.*", System.IO.SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// The item's name is the file name and its description the folder; each command is bound
        /// back to this manager.
        /// </summary>
        private CadShotItem MakeCadShotItem(string fileName, bool isImage)
        {
            return new CadShotItem(isImage, Path.GetFileName(fileName), FileUtilities.GetDirectoryName(fileName))
            {
                HasBeenLoaded = _loadedFiles.Any(f => f.Equals(fileName)),
                HoverCommand = new RelayCommand<RecentItem>(HoveredOnCadShotItem),
                OpenCommand = new RelayCommand<RecentItem>(OpenFromCommand),
                RemoveCommand = new RelayCommand<RecentItem>(Remove),
                RemoveAllCommand = new RelayCommand(RemoveAll),
                RemoveAllButThisCommand = new RelayCommand<RecentItem>(RemoveAllButCurrent)
            };
        }

        /// <summary>
        /// Any extension other than .cadshot counts as an image.
        /// </summary>
        private static bool IsImageFile(string fileName)
        {
            return !FileUtilities.HasExtension(fileName, ".cadshot");
        }

        /// <summary>
        /// Previews are created lazily on first hover and reused until the item is removed or the
        /// list is rebuilt.
        /// </summary>
        private void HoveredOnCadShotItem(RecentItem item)
        {
            if (_previewCache.TryGetValue(item.FileName, out var preview))
            {
                CadShotProjectPreview = preview;
            }
            else
            {
                var newPreview = new CadShotFilePreview(item.FileName);
                CadShotProjectPreview = newPreview;
                _previewCache[item.FileName] = newPreview;
            }
        }

        /// <summary>
        /// FileSystemWatcher raises these on worker threads, so collection edits are marshalled to
        /// the UI dispatcher.
        /// </summary>
        private void CadShotOutputDirectory_FileCreatedOrDeleted(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType != WatcherChangeTypes.Created && e.ChangeType != WatcherChangeTypes.Deleted)
                return;
            // Uses the same extension set that AddFiles accepts.
            if (!IsCadShotOrImageExtension(e.FullPath))
                return;

            switch (e.ChangeType)
            {
                case WatcherChangeTypes.Created:
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Inserted at index 0 to keep the newest-first order.
                        CadShotItems.Insert(0, MakeCadShotItem(e.FullPath, IsImageFile(e.Name)));
                        RaiseUnloadedFilesProperties();
                    });
                    break;
                case WatcherChangeTypes.Deleted:
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Matched by comparing item.FileName with the event's full path; no match
                        // means the item was already removed.
                        var item = CadShotItems.FirstOrDefault(i => i.FileName == e.FullPath);
                        if (item == null)
                            return;
                        RemoveItemFromList(item);
                        RaiseUnloadedFilesProperties();
                    });
                    break;
            }
        }

        /// <summary>
        /// Watches every file in the folder itself but not subfolders; extension filtering is done
        /// in the event handler.
        /// </summary>
        private static FileSystemWatcher MakeNewWatcher(string directory)
        {
            if (!Directory.Exists(directory))
                return null;
            return new FileSystemWatcher(directory)
            {
                EnableRaisingEvents = true,
            };
        }

        /// <summary>
        /// Null is accepted so callers need not check for a missing folder.
        /// </summary>
        private void RegisterWatcherEvents(FileSystemWatcher watcher, bool register)
        {
            if (watcher == null)
                return;
            if (register)
            {
                watcher.Created += CadShotOutputDirectory_FileCreatedOrDeleted;
                watcher.Deleted += CadShotOutputDirectory_FileCreatedOrDeleted;
            }
            else
            {
                watcher.Created -= CadShotOutputDirectory_FileCreatedOrDeleted;
                watcher.Deleted -= CadShotOutputDirectory_FileCreatedOrDeleted;
            }
        }

        /// <summary>
        /// Each subfolder of the preview cache is named after a CadShot file; it is deleted when
        /// that file is not in outputDir. Nothing is deleted if outputDir does not exist.
        /// </summary>
        private static void CleanCache(string outputDir)
        {
            if (!Directory.Exists(outputDir))
                return;

            // Lists the preview cache folder, not outputDir.
            var dirs = Directory.GetDirectories(ApplicationContainer.CadShotMobilePreviewPath);

            foreach (var dir in dirs)
            {
                var dirName = new DirectoryInfo(dir).Name;
                // For example, subfolder "Part1" is kept only while outputDir contains
                // Part1.CadShot.
                var filePath = Path.Combine(outputDir, FileUtilities.AppendExtension(dirName, ".CadShot"));
                if (!File.Exists(filePath))
                {
                    try
                    {
                        // Failures are ignored so one locked folder does not stop the rest.
                        Directory.Delete(dir, true);
                    }
                    catch
                    {
                    }
                }
            }

            // Remove old files from the old cache plan
            try
            {
                // Deletes top-level files that FileUtilities.HasJpgExtension accepts; errors stop
                // the cleanup quietly.
                var jpgFiles = Directory.EnumerateFiles(ApplicationContainer.CadShotMobilePreviewPath).Where(FileUtilities.HasJpgExtension);
                foreach (var file in jpgFiles)
                {
                    FileUtilities.DeleteFile(file);
                }
            }
            catch
            {
            }
        }

        private static bool IsCadShotOrImageExtension(string fileName)
        {
            return FileUtilities.HasExtension(fileName, ".cadshot")
                || FileUtilities.HasExtension(fileName, ".cadshotimage")
                || FileUtilities.HasJpgExtension(fileName);
        }

        private readonly IRecentItemHost _host;
        /// <summary>
        /// Full paths of output-folder files opened from the list; saved to and read from
        /// LoadedItemsPath.
        /// </summary>
        private readonly List<string> _loadedFiles;
        private readonly DocumentManager _documentManager;
        private string _cadShotMobileOutputDirectory;
        private FileSystemWatcher _cadShotMobileDirectoryWatcher;
        private string _cadShotVisionOutputDirectory;
        private FileSystemWatcher _cadShotVisionDirectoryWatcher;
        /// <summary>
        /// Keyed by file path; entries are removed with their item or cleared in ClearAllItems.
        /// </summary>
        private readonly Dictionary<string, CadShotFilePreview> _previewCache =
            new Dictionary<string, CadShotFilePreview>();
    }
}
