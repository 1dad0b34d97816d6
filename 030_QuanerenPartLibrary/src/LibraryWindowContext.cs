/*
 * Backs the part library window: it exposes the library's group tree, a table of parts for the
 * selected group or for a search, and commands for editing, clipboard transfer, sorting, grouping
 * and library file handling. Group events from every group in the tree are attached recursively at
 * construction and again whenever the library is swapped, and most of those handlers save the
 * library straight away. The table is a lazily built pair, PartCollection and PartCollectionView.
 * Changing the selected group, starting or clearing a search, or toggling search fields discards
 * both, so bindings rebuild them from the current state. Edit mode, the open-cell flag and the
 * list of cut part ids decide which commands can run, and each change to them re-queries the
 * dependent commands' CanExecute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities.Parts;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Command;
using Quaneren.PartLibrary.Composition;
using Quaneren.PartLibrary.LibraryManagement;
using Quaneren.PartLibrary.LibraryManagement.GroupDescriptions;
using Quaneren.PartLibrary.Help;
using Quaneren.PartLibrary.Testing;
using GalaSoft.MvvmLight.Command;
using Unity;

namespace Quaneren.PartLibrary
{
    /// <summary>
    /// Implements IDataGridServicesSource and IFocusRequestSource by raising events the view reacts
    /// to: focus a cell, begin or cancel a cell edit, and show a header sort arrow. Each command
    /// property builds its command on first read and caches it in a field. Every binding therefore
    /// shares one instance, and RaiseCanExecuteChanged reaches all bound controls.
    /// </summary>
    public class LibraryWindowContext : ObservableObject, 
        IDataGridServicesSource,
        IFocusRequestSource
    {
        #region Members

        /// <summary>
        /// True between StartCellEditingCommand and EndCellEditingCommand. While it is set,
        /// NewPartCommand is unavailable, and Escape and F2 act on the open cell instead of on edit
        /// mode.
        /// </summary>
        private bool _isEditingCell;

        /// <summary>
        /// The command fields from here on are filled lazily by their matching properties and kept
        /// for the life of this context.
        /// </summary>
        private RelayCommand _newLibraryCommand;
        private RelayCommand _openLibraryCommand;
        private RelayCommand _moveLibraryCommand;

        private Help.Help _help;

        private PartGroup _selectedGroup;
        private RelayCommand<MouseButtonEventArgs> _selectRootGroupCommand;
        private RelayCommand<PartGroupDirection> _moveSelectedGroupCommand;
        private RelayCommand<bool> _expandGroupsCommand;
        private RelayCommand _newRootGroupCommand;
        private RelayCommand _newGroupOnSelectedGroupCommand;
        private RelayCommand _renameSelectedGroupCommand;
        private RelayCommand _removeSelectedGroupCommand;
        private RelayCommand _moveSelectedGroupToRootCommand;
        private RelayCommand<DragEventArgs> _dragGroupOnRootCommand;
        private RelayCommand<DragEventArgs> _dropGroupOnRootCommand;

        /// <summary>
        /// Built on demand by the PartCollection getter and set back to null by
        /// InvalidatePartCollection. It also stays null when there is no library, or when no group
        /// is selected outside a search.
        /// </summary>
        private PartTemplateItemCollection _partCollection;
        /// <summary>
        /// View over _partCollection that carries the search filter, the persisted sort and the
        /// grouping. It is always discarded together with the collection, so it never wraps an
        /// older collection.
        /// </summary>
        private ICollectionView _partCollectionView;
        private RelayCommand<DataGridSortingEventArgs> _persistSortingCommand;
        private RelayCommand _clearSortingCommand;

        private PartTemplateGroupBy _selectedGroupBy;
        private RelayCommand<PartTemplateGroupBy> _groupPartsByCommand;

        /// <summary>
        /// Last current cell reported by the grid. Its column is reused when focus is handed back
        /// after edit mode is toggled or rows are removed.
        /// </summary>
        private DataGridCellInfo _currentCell;
        private bool _isTableEditable;
        private RelayCommand _toggleEditModeCommand;
        private RelayCommand _expandAllPartsCommand;
        private RelayCommand _collapseAllPartsCommand;
        private GestureCommand _newPartCommand;

        private GestureCommand _escapeKeyCommand;

        private GestureCommand _editModeCommand;

        private RelayCommand _startCellEditingCommand;
        private RelayCommand _endCellEditingCommand;

        /// <summary>
        /// Unique ids of the parts marked by Cut. Paste removes the parts with these ids from their
        /// groups before adding the pasted copies, which turns copy and paste into a move. Copy, a
        /// successful move-paste and leaving edit mode empty the list, which drops the pending
        /// move.
        /// </summary>
        private readonly List<string> _cutUniqueIdList = new List<string>();
        private GestureCommand<IInputElement> _cutCommand;
        private GestureCommand _copyCommand;
        private GestureCommand _pasteCommand;
        private GestureCommand<ItemOperationFlag> _removeCommand;

        private ObservableCollection<string> _vendorHistory;
        private ICollectionView _vendorHistoryView;
        private RelayCommand<ItemOperationFlag> _copyPartNumberCommand;
        private RelayCommand<ItemOperationFlag> _copyDescriptionCommand;
        private RelayCommand<ItemOperationFlag> _clearDescriptionCommand;
        private RelayCommand<ItemOperationFlag> _copyCostCommand;
        private RelayCommand<ItemOperationFlag> _clearCostCommand;
        private RelayCommand<string> _changeAllVendorCommand;
        private RelayCommand<string> _changeSelectedVendorCommand;
        private RelayCommand<ItemOperationFlag> _copyVendorCommand;
        private RelayCommand<ItemOperationFlag> _clearVendorCommand;
        private RelayCommand<ItemOperationFlag> _copyVendorStockNumberCommand;
        private RelayCommand<ItemOperationFlag> _clearVendorStockNumberCommand;
        private RelayCommand<PartUnitOfMeasure> _changeAllUnitOfMeasureCommand;
        private RelayCommand<PartUnitOfMeasure> _changeSelectedUnitOfMeasureCommand;
        private RelayCommand<LengthUnits> _changeAllLengthUnitsCommand;
        private RelayCommand<LengthUnits> _changeSelectedLengthUnitsCommand;

        private string _searchString;
        private RelayCommand<KeyEventArgs> _searchStringKeyDownCommand;
        private RelayCommand<SearchFields> _toggleSearchFieldsCommand;
        /// <summary>
        /// _isSearching stays true from Search until ClearSearch and changes what GetPartCollection
        /// returns. _isSearchingAll picks the whole library instead of the selected group and
        /// follows whether a group is selected.
        /// </summary>
        private bool _isSearching;
        private bool _isSearchingAll;
        private RelayCommand _searchCommand;
        private RelayCommand _clearSearchCommand;
        /// <summary>
        /// Flags for the fields the search filter looks in. It starts with every field, and
        /// ToggleSearchFields flips one flag at a time.
        /// </summary>
        private SearchFields _searchFields = SearchFields.All;
        private RelayCommand _exitCommand;

        #endregion Members

        #region Constructors

        public LibraryWindowContext()
        {
            // Subscribes before the existence check, so a library that appears after construction
            // still gets its group events wired through LibraryManager_LibraryChanged.
            LibraryManager.Default.LibraryChanged += LibraryManager_LibraryChanged;
            if (!LibraryExists)
                return;

            // Attaches handlers to the root and, through recursion, to every nested group present
            // now. Groups added later are attached as Group_GroupAdded sees them.
            RegisterGroupEvents(LibraryManager.Default.Library.Root, true);
            // Points image lookups at the default library location. This happens only when a
            // library exists at construction.
            ResolveImageSourceFromArchive.ArchiveFile = LibraryPreferences.DefaultLibraryLocation;
        }

        /// <summary>
        /// Moves all group handlers from the old tree to the new one, so no handler keeps saving
        /// for a tree that is no longer loaded. When the new library is null, the old tree is still
        /// detached but Groups is not announced again.
        /// </summary>
        private void LibraryManager_LibraryChanged(object sender, LibraryChangedEventArgs e)
        {
            if (e.OldLibrary != null)
                RegisterGroupEvents(e.OldLibrary.Root, false);

            if (e.NewLibrary == null)
                return;

            RegisterGroupEvents(e.NewLibrary.Root, true);
            // Groups reads the new library's root, so bindings must be told to fetch it again.
            RaisePropertyChanged(() => Groups);
        }

        #endregion Constructors

        #region ObservableObject

        /// <summary>
        /// Override this method to provide custom <see cref="ObservableObject"/> unregistration/cleanup.
        /// </summary>
        public override void Cleanup()
        {
            // Saves when the context is cleaned up while edit mode is still on. This matches the
            // save that switching edit mode off performs.
            if (IsTableEditable)
                Save();
        }

        #endregion ObservableObject

        #region Event Handlers

        /// <summary>
        /// Only format is parsed for placeholders. The values in args are inserted as they are.
        /// </summary>
        private static void ErrorMessage(string format, params object[] args)
        {
            UniformMessageBox.ShowError(string.Format(format, args));
        }

        /// <summary>
        /// Writes the whole library through LibraryManager. Any exception is reported in a message
        /// box together with the configured location and is not rethrown, so the calling handler
        /// carries on either way.
        /// </summary>
        private static void Save()
        {
            try
            {
                LibraryManager.Default.Save();
            }
            catch (Exception except)
            {
                ErrorMessage("Failed saving library to:\n{0}\nMessage: {1}",
                             LibraryPreferences.Default.LibraryLocation,
                             except.Message);
            }
        }

        #endregion Event Handlers

        #region IFocusRequestSource Implementation

        /// <summary>
        /// Raised with DataGridFocusCellEventArgs naming a row and a column to focus, or with
        /// EventArgs.Empty when no row is left to focus.
        /// </summary>
        public event EventHandler<EventArgs> FocusRequested;

        void RequestFocus(EventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            var handler = FocusRequested;
            if (handler != null)
                handler(this, e);
        }
        
        #endregion IFocusRequestSource Implementation

        #region IDataGridUIServicesSource Extended Implementation

        /// <summary>
        /// Asks the view's grid to begin or cancel editing the current cell. F2 and Escape reach
        /// the grid this way.
        /// </summary>
        public event EventHandler<DataGridEditModeByRequestEventArgs> EditModeRequsted;

        void RequestEditMode(DataGridEditModeByRequestAction action)
        {
            // Copy to a temporary variable to be thread-safe.
            var handler = EditModeRequsted;
            if (handler != null)
                handler(this, new DataGridEditModeByRequestEventArgs(action));
        }

        /// <summary>
        /// Tells the grid which column header should show a sort arrow.
        /// ClearPartCollectionViewSorting sends default arguments after it forgets the saved sort.
        /// </summary>
        public event EventHandler<DataGridChangeSortDirectionEventArgs> HeaderSortDirectionChanged;

        void ChangeHeaderSortDirection(DataGridChangeSortDirectionEventArgs e)
        {
            // Copy to a temporary variable to be thread-safe.
            var handler = HeaderSortDirectionChanged;
            if (handler != null)
                handler(this, e);
        }

        #endregion  IDataGridUIServicesSource Extended Implementation

        #region Group Event Handlers

        /// <summary>
        /// A group created anywhere in the tree has no handlers yet. Registering its subtree here
        /// lets its own later additions, removals and edits be saved too.
        /// </summary>
        private void Group_GroupAdded(object sender, PartGroupEventArgs e)
        {
            // Register the new group!
            RegisterGroupEvents(e.Group, true);
            Save();
        }

        /// <summary>
        /// A reorder only changes the tree, so saving is all that is needed here.
        /// </summary>
        private static void Group_GroupMoved(object sender, PartGroupEventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Detaches every handler from the removed group and its descendants, since that subtree is
        /// no longer part of the library. Selection then moves to the sibling now at the removed
        /// index, or to the last sibling. No sibling is selected when the parent has none left.
        /// </summary>
        private void Group_GroupRemoved(object sender, PartGroupEventArgs e)
        {
            RegisterGroupEvents(e.Group, false);
            var parent = e.Group.Parent;
            // Example: with siblings A, B and C, removing B at index 1 leaves A and C, and index 1
            // selects C. Removing C at index 2 leaves A and B; 2 is not below the count of 2, so
            // the last group, B, is selected.
            if (e.Index < parent.Groups.Count)
                parent.Groups[e.Index].IsSelected = true;
            else if (parent.Groups.Count > 0)
                parent.Groups.Last().IsSelected = true;
            Save();
        }

        /// <summary>
        /// Same confirmation as RemoveSelectedGroup, but for a removal the group itself asks for.
        /// Answering No leaves the tree untouched.
        /// </summary>
        private static void Group_GroupRemovalRequested(object sender, PartGroupEventArgs e)
        {
            if (UniformMessageBox.ShowConfirmation("Are you sure you wish to remove this group?") == MessageBoxResult.No)
                return;

            e.Group.RemoveGroup(); // This will raise the GroupRemoved event (that results in the group being removed).
            Save();
        }

        /// <summary>
        /// Saves on every editing change a group reports, without checking which way the change
        /// went.
        /// </summary>
        private static void Group_GroupEditingChanged(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Replaces a group's stored icon. The previous icon is deleted first, then the chosen file
        /// is stored under the new guid's string form. A failure at either step is shown and not
        /// rethrown, and any step already done stays done.
        /// </summary>
        private static void Group_GroupIconChanged(object sender, PartGroupIconChangedEventArgs e)
        {
            try
            {
                // Remove the old icon unless its empty.
                if (e.OldGuid != Guid.Empty)
                    LibraryManager.Default.RemoveIcon(e.OldGuid.ToString());

                LibraryManager.Default.AddIconFromFile(e.FileName, e.NewGuid.ToString());
            }
            catch (Exception except)
            {
                UniformMessageBox.ShowError(except.Message); // Show a message so that it does not fail silently.
            }
        }

        /// <summary>
        /// Saves after a drop that a group reports. The tree change itself happens inside the group
        /// code.
        /// </summary>
        private static void Group_GroupDropped(object sender, PartGroupEventArgs e)
        {
            Save();
        }

        /// <summary>
        /// A part added through its group's menu gets a selected row when the table shows that
        /// group, as AddNewPart gives one, and the library is saved. The table's own additions (new
        /// part, paste, cell edits) raise this too and make their rows right after, so the check
        /// waits until they are done and leaves a part that has a row.
        /// </summary>
        private void Group_PartAdded(object sender, PartTemplateEventArgs e)
        {
            // The sender is the group that received the part. It is captured now because the check
            // runs later.
            var group = (PartGroup)sender;
            // Background priority queues the check behind work the dispatcher already has pending,
            // including the caller adding its own row. The check therefore sees the table after
            // that row exists.
            Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
            {
                // A row already wrapping this exact template instance means the caller made it.
                // Reference equality keeps apart two parts whose values happen to be equal.
                if (PartCollection != null && PartCollection.Any(i => ReferenceEquals(i.Template, e.Template)))
                    return;

                // A part added to a group that is not on show gets no row, but the library is
                // still saved below.
                if (PartCollection != null && ReferenceEquals(group, SelectedGroup))
                {
                    var item = new PartTemplateItem(this, group, e.Template) { IsSelected = true };
                    PartCollection.DeselectAll();
                    PartCollection.Add(item);
                    ExpandAllPartsCommand.RaiseCanExecuteChanged();
                    CollapseAllPartsCommand.RaiseCanExecuteChanged();
                }

                Save();
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// A removed part still shown in the table loses its row and the library is saved; the
        /// table's own removals and cell edits have dropped or replaced the row by then.
        /// </summary>
        private void Group_PartRemoved(object sender, PartTemplateEventArgs e)
        {
            // Deferred the same way as Group_PartAdded, so rows the table removes itself are gone
            // before the lookup. The reference comparison finds only the row for this exact
            // template.
            Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
            {
                var item = PartCollection?.FirstOrDefault(i => ReferenceEquals(i.Template, e.Template));
                if (item == null)
                    return;

                // The removed row gets Cleanup, as InvalidatePartCollection does for the rows it
                // discards.
                PartCollection.Remove(item);
                item.Cleanup();
                Save();
            }), DispatcherPriority.Background);
        }

        #endregion Group Event Handlers

        #region Group Event Auxiliaries

        /// <summary>
        /// Adds or removes all nine handlers on the group, then recurses through its children so a
        /// whole subtree changes at once. Each call with register set to true adds one more
        /// subscription per event. Every register call therefore needs one matching unregister call
        /// before the same group is registered again; otherwise each handler would run, and save,
        /// twice.
        /// </summary>
        private void RegisterGroupEvents(PartGroup group, bool register)
        {
            if (register)
            {
                group.GroupAdded += Group_GroupAdded;
                group.GroupMoved += Group_GroupMoved;
                group.GroupRemoved += Group_GroupRemoved;
                group.GroupRemovalRequested += Group_GroupRemovalRequested;
                group.GroupEditingChanged += Group_GroupEditingChanged;
                group.GroupIconChanged += Group_GroupIconChanged;
                group.GroupDropped += Group_GroupDropped;
                group.PartAdded += Group_PartAdded;
                group.PartRemoved += Group_PartRemoved;
            }
            else
            {
                group.GroupAdded -= Group_GroupAdded;
                group.GroupMoved -= Group_GroupMoved;
                group.GroupRemoved -= Group_GroupRemoved;
                group.GroupRemovalRequested -= Group_GroupRemovalRequested;
                group.GroupEditingChanged -= Group_GroupEditingChanged;
                group.GroupIconChanged -= Group_GroupIconChanged;
                group.GroupDropped -= Group_GroupDropped;
                group.PartAdded -= Group_PartAdded;
                group.PartRemoved -= Group_PartRemoved;
            }

            // Recursively register/deregister all groups.
            foreach (var child in group.Groups)
                RegisterGroupEvents(child, register);
        }

        #endregion Group Event Auxiliaries

        #region New Library Command

        /// <summary>
        /// Checked by the constructor, the Can methods and the builders before any access to
        /// Library or its Root.
        /// </summary>
        public static bool LibraryExists => LibraryManager.Default.Library != null;

        /// <summary>
        /// Hands the reset to LibraryManager. No confirmation prompt is shown.
        /// </summary>
        private static void NewLibrary()
        {
            LibraryManager.Default.Reset();
        }

        /// <remarks>Make sure input elements doesn't handle this gesture command before it reaches the main window.</remarks>>
        public RelayCommand NewLibraryCommand
            => _newLibraryCommand ?? (_newLibraryCommand = new RelayCommand(NewLibrary));
        #endregion New Library Command

        #region Open Library Command

        /// <summary>
        /// Overwrites the file at the configured library location with the chosen file, then
        /// reloads from that location, so the chosen file itself is not opened in place. A failed
        /// copy leaves the existing file as it was; a failed reload comes after a completed copy.
        /// Either failure is shown and not rethrown.
        /// </summary>
        private static void OpenQuanerenLibrary(string fileName)
        {
            try
            {
                // Copy over the existing file.
                File.Copy(fileName, LibraryPreferences.Default.LibraryLocation, true);
                LibraryManager.Default.Reload();
            }
            catch (Exception except)
            {
                UniformMessageBox.ShowError(except.Message);
            }
        }

        /// <summary>
        /// Builds a library from the CSV file, installs it as the current library and saves it to
        /// the configured location. If conversion throws, the current library stays. If the save
        /// throws, the new library is installed but not written.
        /// </summary>
        private static void OpenCsvLibrary(string fileName)
        {
            try
            {
                LibraryManager.Default.Library = RandomCsvConverter.CreateLibraryFromCsvFile(fileName);
                LibraryManager.Default.Save();
            }
            catch (Exception except)
            {
                UniformMessageBox.ShowError(except.Message);
            }
        }

        /// <summary>
        /// Picks the loader by extension, compared in lower case. For example, "Parts.CSV" gives
        /// ".csv" and a CSV import, and "Shop.library" gives a file copy. Any other extension
        /// throws NotSupportedException, which this method does not catch.
        /// </summary>
        private static void OpenLibrary(string fileName)
        {
            var file = new FileInfo(fileName);
            switch (file.Extension.ToLower())
            {
                case ".library":
                    OpenQuanerenLibrary(fileName);
                    break;
                case ".csv":
                    OpenCsvLibrary(fileName);
                    break;
                default:
                    throw new NotSupportedException("Library file extension not supported.");
            }
        }

        [SuppressMessage("ReSharper", "RedundantCaseLabel")]
        private static void OpenLibrary()
        {
            // Yes and No both continue to the file dialog, Cancel ends the command, and any other
            // result throws.
            var result = UniformMessageBox.ShowConfirmation(
                string.Format("Opening a library will wipe out your current library stored at:\n{0}\n\nWould you like to backup the current library first?",
                LibraryPreferences.Default.LibraryLocation), MessageBoxButton.YesNoCancel);

            switch (result)
            {
                case MessageBoxResult.Yes:
                case MessageBoxResult.No:
                    var dlg = new System.Windows.Forms.OpenFileDialog
                    {
                        Filter = "All Libraries (*.*)|*.library|Quaneren Part Library|*.library",
                        FilterIndex = 1,
                        Title = "Opens a part library.",
                        CheckFileExists = true,
                        CheckPathExists = true,
                        DefaultExt = ".library"
                    };

                    // Closing or cancelling the dialog leaves the current library as it was.
                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;

                    // FilterIndex is one-based. Index 1 goes through the extension check in
                    // OpenLibrary(string); the other indexes force one loader regardless of
                    // extension.
                    switch (dlg.FilterIndex)
                    {
                        case 1:
                            OpenLibrary(dlg.FileName);
                            break;
                        case 2:
                            OpenQuanerenLibrary(dlg.FileName);
                            break;
                        case 3:
                            OpenCsvLibrary(dlg.FileName);
                            break;
                    }
                    break;
                case MessageBoxResult.Cancel:
                    // Do nothing...
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <remarks>Make sure input elements doesn't handle this gesture command before it reaches the main window.</remarks>>
        public RelayCommand OpenLibraryCommand
            => _openLibraryCommand ?? (_openLibraryCommand = new RelayCommand(OpenLibrary));

        #endregion Open Library Command

        #region Move Library Command

        /// <summary>
        /// Lets the user pick a new path and moves the library file there with overwriting allowed.
        /// Only after that does it point the preferences at the new path and save them.
        /// </summary>
        private static void MoveLibrary()
        {
            var dlg = new System.Windows.Forms.SaveFileDialog
            {
                Filter = "Quaneren Part Library|*.library",
                FilterIndex = 1,
                Title = "Move the library to a new location.",
                CheckPathExists = true,
                DefaultExt = ".library"
            };

            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            var oldLocation = LibraryPreferences.Default.LibraryLocation;
            var newLocation = dlg.FileName;
            try
            {
                // Move the library file and change preferences to point to new location.
                if (!FileUtilities.MoveFile(oldLocation, newLocation, true))
                    throw new Exception("Failed to move: " + oldLocation);

                LibraryPreferences.Default.ChangeLibraryLocation(newLocation);
                LibraryPreferences.Default.Save();
            }
            catch (Exception except)
            {
                ErrorMessage("Failed moving material library to new location:\n{0}\nMessage: {1}", newLocation, except.Message);
            }
        }

        /// <remarks>Make sure input elements doesn't handle this gesture command before it reaches the main window.</remarks>>
        public RelayCommand MoveLibraryCommand
            => _moveLibraryCommand ?? (_moveLibraryCommand = new RelayCommand(MoveLibrary));

        #endregion Move Library Command

        #region Help Command

        /// <summary>
        /// Resolved from the application container under the main window registration name on first
        /// read, then cached; later reads return the same instance.
        /// </summary>
        public Help.Help Help => _help ?? (_help = ApplicationContainer.Default.Resolve<Help.Help>(ApplicationContainer.MainWindowRegistrationName));

        #endregion

        /// <summary>
        /// Reads and writes the theme through UniformThemeManager with no backing field. The setter
        /// raises no PropertyChanged of its own.
        /// </summary>
        public UniformTheme SelectedTheme
        {
            get { return UniformThemeManager.GetCurrentTheme(); }
            set { UniformThemeManager.ChangeApplicationTheme(value); }
        }

        /// <summary>
        /// Null when no library is loaded. LibraryManager_LibraryChanged raises it again after a
        /// library swap.
        /// </summary>
        public ObservableCollection<PartGroup> Groups => LibraryExists ? LibraryManager.Default.Library.Root.Groups : null;

        #region Selected Group

        public PartGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                // The field is stored first because InvalidatePartCollection and the Can methods
                // below read SelectedGroup.
                Set(() => SelectedGroup, ref _selectedGroup, value);

                // Deselecting during a search widens the search to the whole library. Edit mode is
                // switched off through the field rather than the IsTableEditable setter, because
                // that setter's root-group guard would show an error and refuse. The
                // notifications, command re-queries and cut reset the setter would do are
                // therefore repeated here by hand.
                if (value == null && _isSearching)
                {
                    _isSearchingAll = true;
                    if (_isTableEditable)
                    {
                        Set(() => IsTableEditable, ref _isTableEditable, false);

                        RaisePropertyChanged(() => IsTableEditableAndHasSelected);
                        RaisePropertyChanged(() => IsTableReadOnly);

                        CutCommand.RaiseCanExecuteChanged();
                        PasteCommand.RaiseCanExecuteChanged();
                        ClearDescriptionCommand.RaiseCanExecuteChanged();
                        ClearCostCommand.RaiseCanExecuteChanged();
                        ClearVendorCommand.RaiseCanExecuteChanged();
                        ClearVendorStockNumberCommand.RaiseCanExecuteChanged();
                        RemoveCommand.RaiseCanExecuteChanged();
                        ToggleEditModeCommand.RaiseCanExecuteChanged();

                        _cutUniqueIdList.Clear();
                        PartCollection.DisableClipboardCutMode(false);
                    }
                }

                // Picking a group during a search narrows the search back to that group.
                if (value != null && _isSearching)
                {
                    _isSearchingAll = false;
                }

                // Runs even when the same group is assigned again, so the rows are rebuilt from
                // the group on every assignment.
                InvalidatePartCollection();

                RaisePropertyChanged(() => HasSelectedGroup);
                RaisePropertyChanged(() => SearchLocationString);

                // Raise events for dependent commands
                NewGroupOnSelectedGroupCommand.RaiseCanExecuteChanged();
                RenameSelectedGroupCommand.RaiseCanExecuteChanged();
                RemoveSelectedGroupCommand.RaiseCanExecuteChanged();
                MoveSelectedGroupToRootCommand.RaiseCanExecuteChanged();
                MoveSelectedGroupCommand.RaiseCanExecuteChanged();
                NewPartCommand.RaiseCanExecuteChanged();
                CopyPartNumberCommand.RaiseCanExecuteChanged();
                CopyDescriptionCommand.RaiseCanExecuteChanged();
                CopyCostCommand.RaiseCanExecuteChanged();
                CopyVendorCommand.RaiseCanExecuteChanged();
                CopyVendorStockNumberCommand.RaiseCanExecuteChanged();
                ToggleEditModeCommand.RaiseCanExecuteChanged();
                ExpandAllPartsCommand.RaiseCanExecuteChanged();
                CollapseAllPartsCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion Selected Group

        public bool HasSelectedGroup => SelectedGroup != null;

        #region Select Root Group Command

        /// <summary>
        /// Only IsSelected on the group is cleared here; the SelectedGroup field is not written in
        /// this method.
        /// </summary>
        private void SelectRootGroup(MouseButtonEventArgs e)
        {
            // Unselect all if user clicks on the library.
            SelectedGroup.IsSelected = false;
        }

        /// <summary>
        /// Only a left click with a group selected qualifies. The null check also keeps
        /// SelectRootGroup from dereferencing a missing group.
        /// </summary>
        private bool CanSelectRootGroup(MouseButtonEventArgs e)
        {
            return e.ChangedButton == MouseButton.Left
                && SelectedGroup != null;
        }

        public RelayCommand<MouseButtonEventArgs> SelectRootGroupCommand
            => _selectRootGroupCommand ?? (_selectRootGroupCommand = new RelayCommand<MouseButtonEventArgs>(SelectRootGroup, CanSelectRootGroup));

        #endregion

        #region Move Group Command

        /// <summary>
        /// The parent performs the move. The command is re-queried because the group's new position
        /// can rule out the same direction, such as moving up from the first slot.
        /// </summary>
        private void MoveSelectedGroup(PartGroupDirection direction)
        {
            SelectedGroup.Parent.MoveGroup(SelectedGroup, direction);
            MoveSelectedGroupCommand.RaiseCanExecuteChanged();
        }

        private bool CanMoveSelectedGroup(PartGroupDirection direction)
        {
            return SelectedGroup != null
                && SelectedGroup.Parent.CanMoveGroup(SelectedGroup, direction);
        }

        public RelayCommand<PartGroupDirection> MoveSelectedGroupCommand
            => _moveSelectedGroupCommand ?? (_moveSelectedGroupCommand = new RelayCommand<PartGroupDirection>(MoveSelectedGroup, CanMoveSelectedGroup));

        #endregion Move Group Command

        #region Expand Groups Command

        /// <summary>
        /// Sets IsExpanded on the group and then on every descendant, depth first. ExpandGroups
        /// starts at the root, so the root is included.
        /// </summary>
        private static void RecursiveExpandGroups(PartGroup group, bool isExpanded)
        {
            group.IsExpanded = isExpanded;
            foreach (var child in group.Groups)
                RecursiveExpandGroups(child, isExpanded);
        }

        private static void ExpandGroups(bool isExpanded)
        {
            RecursiveExpandGroups(LibraryManager.Default.Library.Root, isExpanded);
        }

        /// <summary>
        /// The direction argument is ignored; only the presence of a library matters.
        /// </summary>
        private static bool CanExpandGroups(bool isExpanded)
        {
            return LibraryExists;
        }

        public RelayCommand<bool> ExpandGroupsCommand
            => _expandGroupsCommand ?? (_expandGroupsCommand = new RelayCommand<bool>(ExpandGroups, CanExpandGroups));

        #endregion Expand Groups Command

        #region New Root Group Command

        private static void AddNewGroupToRoot()
        {
            // The Can check is repeated because RelayCommand.Execute can be called from code
            // without a CanExecute check first. The other command bodies below guard the same way.
            if (!CanAddNewGroupToRoot()) return;
            LibraryManager.Default.Library.Root.AddNewGroup();
        }

        private static bool CanAddNewGroupToRoot()
        {
            return LibraryExists;
        }

        public RelayCommand NewRootGroupCommand
            => _newRootGroupCommand ?? (_newRootGroupCommand = new RelayCommand(AddNewGroupToRoot, CanAddNewGroupToRoot));

        #endregion New Root Group Command

        #region New Group On Selected Group Command

        private void AddNewGroupOnSelectedGroup()
        {
            if (!CanAddNewGroupOnSelectedGroup()) return;
            SelectedGroup.AddNewGroup();
        }

        private bool CanAddNewGroupOnSelectedGroup()
        {
            return SelectedGroup != null;
        }

        public RelayCommand NewGroupOnSelectedGroupCommand
            => _newGroupOnSelectedGroupCommand ?? (_newGroupOnSelectedGroupCommand = new RelayCommand(AddNewGroupOnSelectedGroup, CanAddNewGroupOnSelectedGroup));

        #endregion New Group On Selected Group Command

        #region Rename Selected Group Command

        private void RenameSelectedGroup()
        {
            if (!CanRenameSelectedGroup()) return;
            // Only switches the group into its editable state. CanRenameSelectedGroup turns false
            // while the group stays editable, so a second rename cannot start.
            SelectedGroup.IsEditable = true;
        }

        private bool CanRenameSelectedGroup()
        {
            return SelectedGroup != null && !SelectedGroup.IsEditable;
        }

        public RelayCommand RenameSelectedGroupCommand
            => _renameSelectedGroupCommand ?? (_renameSelectedGroupCommand = new RelayCommand(RenameSelectedGroup, CanRenameSelectedGroup));

        #endregion Rename Selected Group Command

        #region Remove Selected Group Command

        /// <summary>
        /// Confirms, then asks the group to remove itself. Saving and picking the next selection
        /// are left to Group_GroupRemoved.
        /// </summary>
        private void RemoveSelectedGroup()
        {
            if (!CanRemoveSelectedGroup()) return;
            if (UniformMessageBox.ShowConfirmation("Are you sure you wish to remove this group?") == MessageBoxResult.No) return;
            SelectedGroup.RemoveGroup(); // This will raise the GroupRemoved event (that results in the group being removed).
        }

        private bool CanRemoveSelectedGroup()
        {
            return SelectedGroup != null;
        }

        public RelayCommand RemoveSelectedGroupCommand
            => _removeSelectedGroupCommand ?? (_removeSelectedGroupCommand = new RelayCommand(RemoveSelectedGroup, CanRemoveSelectedGroup));

        #endregion Remove Selected Group Command

        #region Move Selected Group To Root Command

        /// <summary>
        /// Asks the group to move to the root. The command is re-queried because CanMoveToRoot may
        /// now be false for the same group.
        /// </summary>
        private void MoveSelectedGroupToRoot()
        {
            if (!CanMoveSelectedGroupToRoot()) return;
            SelectedGroup.MoveGroupToRoot();
            MoveSelectedGroupToRootCommand.RaiseCanExecuteChanged();
        }

        private bool CanMoveSelectedGroupToRoot()
        {
            return LibraryExists && SelectedGroup != null && SelectedGroup.CanMoveToRoot();
        }

        public RelayCommand MoveSelectedGroupToRootCommand
            => _moveSelectedGroupToRootCommand ?? (_moveSelectedGroupToRootCommand = new RelayCommand(MoveSelectedGroupToRoot, CanMoveSelectedGroupToRoot));

        #endregion Move Selected Group To Root Command

        #region Drag Group On Root Command

        /// <summary>
        /// Runs while a drag hovers over the root area. The event is marked handled and the effect
        /// defaults to None, so a move is shown only when the payload is a PartGroup that reports
        /// CanMoveToRoot.
        /// </summary>
        private static void DragGroupOnRoot(DragEventArgs e)
        {
            e.Handled = true;
            e.Effects = DragDropEffects.None;

            if (!e.Data.GetDataPresent(typeof(PartGroup)))
                return;

            var data = (PartGroup) e.Data.GetData(typeof (PartGroup));
            if (data == null || !data.CanMoveToRoot())
                return;

            e.Effects = DragDropEffects.Move;
        }

        public RelayCommand<DragEventArgs> DragGroupOnRootCommand
            => _dragGroupOnRootCommand ?? (_dragGroupOnRootCommand = new RelayCommand<DragEventArgs>(DragGroupOnRoot));

        #endregion Drag Group On Root Command

        #region Drop Group On Root Command

        /// <summary>
        /// The drop re-checks the payload on its own rather than relying on the effect set during
        /// the drag. Anything but a movable PartGroup is ignored.
        /// </summary>
        private static void DropGroupOnRoot(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(typeof(PartGroup)))
                return;
            
            var data = (PartGroup)e.Data.GetData(typeof(PartGroup));
            if (data == null || !data.CanMoveToRoot())
                return;

            data.MoveGroupToRoot();
        }

        public RelayCommand<DragEventArgs> DropGroupOnRootCommand
            => _dropGroupOnRootCommand ?? (_dropGroupOnRootCommand = new RelayCommand<DragEventArgs>(DropGroupOnRoot));

        #endregion Drop Group On Root Command
        
        #region Part Collection and View

        /// <summary>
        /// Wraps a search result member together with the group it belongs to, so rows drawn from
        /// different groups each keep their own group.
        /// </summary>
        private PartTemplateItem MakePartTemplateItem(PartGroupMember member)
        {
            return new PartTemplateItem(this, member.Group, member.Template);
        }

        private PartTemplateItem MakePartTemplateItem(PartGroup group, PartTemplate template)
        {
            return new PartTemplateItem(this, group, template);
        }

        /// <summary>
        /// Chooses the rows. With no library it returns null. During a search with text, it returns
        /// every member from the root's GetAllGroupMembers when searching all, or else the selected
        /// group's GetAllGroupMembers. In every other case it returns the selected group's own
        /// Parts, or null when no group is selected. A search with blank text therefore falls back
        /// to the plain group view.
        /// </summary>
        private PartTemplateItemCollection GetPartCollection()
        {
            if (!LibraryExists)
                return null;

            if (IsSearching && HasSearchString)
            {
                if (IsSearchingAll)
                    return new PartTemplateItemCollection(LibraryManager.Default.Library.Root.GetAllGroupMembers().Select(MakePartTemplateItem));
                if (SelectedGroup != null)
                    return new PartTemplateItemCollection(SelectedGroup.GetAllGroupMembers().Select(MakePartTemplateItem));
                
            }

            return SelectedGroup == null
                       ? null
                       : new PartTemplateItemCollection(SelectedGroup.Parts.Select(t => MakePartTemplateItem(SelectedGroup, t)));
        }

        /// <summary>
        /// Built from the current selection and search state on the first read after each
        /// invalidation. Every command that edits rows works on this cached instance.
        /// </summary>
        public PartTemplateItemCollection PartCollection => _partCollection ?? (_partCollection = GetPartCollection());

        /// <summary>
        /// Each discarded row gets Cleanup before the fields are dropped. Nulling both fields and
        /// raising both properties makes bindings read the getters again, which rebuild the
        /// collection and then a view over it.
        /// </summary>
        private void InvalidatePartCollection()
        {
            // First clean up if necessary.
            if (_partCollection != null)
            {
                foreach (var item in _partCollection)
                    item.Cleanup();
            }

            // Invalidate collection and collection view.
            _partCollection = null; 
            _partCollectionView = null;

            // Raise property changes to update the UI.
            RaisePropertyChanged(() => PartCollection);
            RaisePropertyChanged(() => PartCollectionView);
        }

        public bool HasSelectedParts
        {
            get { return PartCollection != null && PartCollection.Selected.Any(); }
        }

        /// <summary>
        /// Announces again every property and command whose state reads the row selection.
        /// IsTableEditable is included, although its value does not depend on the selection.
        /// </summary>
        public void RaiseEventsForSelectedPartChange()
        {
            RaisePropertyChanged(() => IsTableEditable);
            RaisePropertyChanged(() => IsTableEditableAndHasSelected);
            RaisePropertyChanged(() => IsTableReadOnly);
            RaisePropertyChanged(() => HasSelectedParts);

            CopyPartNumberCommand.RaiseCanExecuteChanged();
            CopyDescriptionCommand.RaiseCanExecuteChanged();
            ClearDescriptionCommand.RaiseCanExecuteChanged();
            CopyCostCommand.RaiseCanExecuteChanged();
            ClearCostCommand.RaiseCanExecuteChanged();
            CopyVendorCommand.RaiseCanExecuteChanged();
            ClearVendorCommand.RaiseCanExecuteChanged();
            CopyVendorStockNumberCommand.RaiseCanExecuteChanged();
            ClearVendorStockNumberCommand.RaiseCanExecuteChanged();
            RemoveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Keeps a row when any enabled search field contains the search text; both sides are
        /// lower-cased, so the comparison ignores case. With text "bolt" and the fields PartNumber
        /// and Vendor, a row with part number "X-1" and vendor "BoltCo" passes, because "boltco"
        /// contains "bolt". Cost is turned into text with the invariant culture, so 12.5 becomes
        /// "12.5" whatever the user's locale.
        /// </summary>
        private bool PartCollectionViewFilterCallback(object i)
        {
            // Filtering is only needed when doing a search and only if a search string is provided.
            if (!IsSearching || !HasSearchString)
                return true;

            var template = (PartTemplateItem)i;
            string value = SearchString.ToLower();
            return _searchFields.HasFlag(SearchFields.PartNumber) && template.UniqueId.ToLower().Contains(value)
                   || _searchFields.HasFlag(SearchFields.Description) && template.Description.ToLower().Contains(value)
                   || _searchFields.HasFlag(SearchFields.Cost) && template.Cost.ToString(CultureInfo.InvariantCulture).ToLower().Contains(value)
                   || _searchFields.HasFlag(SearchFields.Vendor) && template.Vendor.ToLower().Contains(value)
                   || _searchFields.HasFlag(SearchFields.VendorStockNumber) && template.VendorStockNumber.ToLower().Contains(value);
        }

        /// <summary>
        /// Replaces the user's grouping. Existing PropertyValueGroupDescription entries are
        /// collected into a list first, so the collection is not changed while it is being
        /// enumerated. Then at most one new entry is added for the chosen property, and None only
        /// removes. Descriptions of other types are left in place.
        /// </summary>
        private static void AddGroupByDescription(ICollectionView view, PartTemplateGroupBy groupBy)
        {
            // First remove the current
            foreach (var desc in view.GroupDescriptions
                                     .Where(d => d is PropertyValueGroupDescription)
                                     .ToList())
            {
                view.GroupDescriptions.Remove(desc);
            }

            // Add a new group description based on selection.
            switch (groupBy)
            {
                case PartTemplateGroupBy.None:
                    break;
                case PartTemplateGroupBy.Cost:
                    view.GroupDescriptions.Add(new PropertyValueGroupDescription(nameof(PartTemplateItem.Cost)));
                    break;
                case PartTemplateGroupBy.Vendor:
                    view.GroupDescriptions.Add(new PropertyValueGroupDescription(nameof(PartTemplateItem.Vendor)));
                    break;
                case PartTemplateGroupBy.UnitOfMeasure:
                    view.GroupDescriptions.Add(new PropertyValueGroupDescription(nameof(PartTemplateItem.UnitOfMeasure)));
                    break;
                case PartTemplateGroupBy.LengthUnits:
                    view.GroupDescriptions.Add(new PropertyValueGroupDescription(nameof(PartTemplateItem.LengthUnits)));
                    break;
                default:
                    throw new ArgumentOutOfRangeException("groupBy", groupBy, null);
            }
        }

        /// <summary>
        /// Gets the default collection view of the current collection and sets it up in this order:
        /// search filter, the sort saved in AppSettings, grouping by group path while searching,
        /// then the user's group-by choice. GetDefaultView returns one view per collection
        /// instance, and the collection is rebuilt on every invalidation, so each build starts from
        /// a new view.
        /// </summary>
        private ICollectionView BuildPartCollectionView()
        {
            if (PartCollection == null)
                return null;

            var view = CollectionViewSource.GetDefaultView(PartCollection);
            if (view.CanFilter)
                view.Filter = PartCollectionViewFilterCallback;
            
            // A blank saved path means no sort. ClearPartCollectionViewSorting stores an empty
            // string, which this check treats as no sort.
            if (view.CanSort && !string.IsNullOrWhiteSpace(AppSettings.Default.PartsTableSortMemberPath))
            {
                view.SortDescriptions.Add(new SortDescription(AppSettings.Default.PartsTableSortMemberPath, AppSettings.Default.PartsTableSortDirection));

                // Changing the collection view sort's does not trigger the DataGrid sort!?
                Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
                {
                    // Queued at background priority, so the header update runs after the
                    // dispatcher's pending higher-priority work instead of during the build.
                    ChangeHeaderSortDirection(new DataGridChangeSortDirectionEventArgs(AppSettings.Default.PartsTableSortMemberPath, AppSettings.Default.PartsTableSortDirection));
                }), DispatcherPriority.Background);
            }

            if (view.CanGroup)
            {
                if (IsSearching)
                {
                    // Search results can come from many groups, so they are grouped by each row's
                    // Group.Path. This entry is added before AddGroupByDescription runs.
                    view.GroupDescriptions.Add(new PathGroupDescription("Group.Path"));
                }

                AddGroupByDescription(view, _selectedGroupBy);
            }

            return view;
        }

        public ICollectionView PartCollectionView => _partCollectionView ?? (_partCollectionView = BuildPartCollectionView());

        #endregion Part Collection and View

        #region Persist Sorting Command

        /// <summary>
        /// Runs from the grid's Sorting event, before the column's SortDirection changes, and saves
        /// the direction the click will produce: unsorted gives Ascending, Ascending gives
        /// Descending, and Descending gives Ascending. The member path and direction go to
        /// AppSettings, so the next view BuildPartCollectionView makes sorts the same way.
        /// </summary>
        private static void PersistSorting(DataGridSortingEventArgs e)
        {
            // Get the direction that will be taken once implemented by SortDescription.
            var direction = e.Column.SortDirection == null
                                ? ListSortDirection.Ascending
                                : e.Column.SortDirection == ListSortDirection.Ascending
                                      ? ListSortDirection.Descending
                                      : e.Column.SortDirection == ListSortDirection.Descending
                                            ? ListSortDirection.Ascending
                                            : throw new ArgumentOutOfRangeException();

            AppSettings.Default.PartsTableSortMemberPath = e.Column.SortMemberPath;
            AppSettings.Default.PartsTableSortDirection = direction;
        }

        /// <remarks>
        /// This command must be triggered by an EventToCommand for the Cancel statement to work.
        /// As of writing, command bindings do not support setting 'Handled'.
        /// </remarks>
        public RelayCommand<DataGridSortingEventArgs> PersistSortingCommand
            => _persistSortingCommand ?? (_persistSortingCommand = new RelayCommand<DataGridSortingEventArgs>(PersistSorting));

        #endregion Persist Sorting Command

        #region Clear Sorting Command

        /// <summary>
        /// Forgets the saved sort and tells the grid to reset its header arrow before touching the
        /// view. The setting and the header are cleared even when no view exists. Refresh re-runs
        /// the view so the rows fall back to collection order.
        /// </summary>
        private void ClearPartCollectionViewSorting()
        {
            AppSettings.Default.PartsTableSortMemberPath = "";
            ChangeHeaderSortDirection(new DataGridChangeSortDirectionEventArgs());

            if (PartCollectionView == null)
                return;

            PartCollectionView.SortDescriptions.Clear();

            PartCollectionView.Refresh();
        }

        public RelayCommand ClearSortingCommand
            => _clearSortingCommand ?? (_clearSortingCommand = new RelayCommand(ClearPartCollectionViewSorting));

        #endregion Clear Sorting Command

        #region Group By

        public PartTemplateGroupBy SelectedGroupBy
        {
            get {  return _selectedGroupBy; }
            set
            {
                // Applied to the live view first so the table regroups at once. A view built later
                // reads _selectedGroupBy instead, so storing the value still matters when no view
                // exists.
                if (PartCollectionView != null)
                    AddGroupByDescription(PartCollectionView, value);
                Set(() => SelectedGroupBy, ref _selectedGroupBy, value);
                
            }
        }

        private void GroupPartsBy(PartTemplateGroupBy groupBy)
        {
            SelectedGroupBy = groupBy;
        }

        public RelayCommand<PartTemplateGroupBy> GroupPartsByCommand
            => _groupPartsByCommand ?? (_groupPartsByCommand = new RelayCommand<PartTemplateGroupBy>(GroupPartsBy));

        #endregion Group By

        #region Table and Cell editing

        public DataGridCellInfo CurrentCell
        {
            get { return _currentCell; }
            set { Set(() => CurrentCell, ref _currentCell, value); }
        }
         
		public bool IsTableEditable
		{
            get { return _isTableEditable; }
            set
            {
                // Both guards refuse with a message and leave the value unchanged: no group
                // selected, or a search is active. EditMode relies on these checks and makes none
                // of its own.
                if (SelectedGroup == null)
                {
                    UniformMessageBox.ShowError("Edit mode not supported on root group.");
                    return;
                }

                if (_isSearching)
                {
                    UniformMessageBox.ShowError("Edit mode not supported while a search is active.");
                    return;
                }

                Set(() => IsTableEditable, ref _isTableEditable, value);

                RaisePropertyChanged(() => IsTableEditableAndHasSelected);
                RaisePropertyChanged(() => IsTableReadOnly);

                CutCommand.RaiseCanExecuteChanged();
                PasteCommand.RaiseCanExecuteChanged();
                ClearDescriptionCommand.RaiseCanExecuteChanged();
                ClearCostCommand.RaiseCanExecuteChanged();
                ClearVendorCommand.RaiseCanExecuteChanged();
                ClearVendorStockNumberCommand.RaiseCanExecuteChanged();
                RemoveCommand.RaiseCanExecuteChanged();
                ToggleEditModeCommand.RaiseCanExecuteChanged();
                
                // Leaving edit mode drops any pending cut move, clears cut mode on the rows and
                // refreshes the view. Entering edit mode keeps the earlier state.
                if (value == false)
                {
                    _cutUniqueIdList.Clear();
                    PartCollection.DisableClipboardCutMode(false);
                    PartCollectionView.Refresh();
                }

                // On both switches, focus returns to the first selected row in the column of the
                // last current cell. With nothing selected, focus is requested with no target.
                var selected = PartCollection.Selected.FirstOrDefault();
                EventArgs e = selected != null 
                            ? new DataGridFocusCellEventArgs(selected, _currentCell.Column) 
                            : EventArgs.Empty;
                RequestFocus(e);

                // Save to file if the user made a switch.
                if (value == false)
                    Save();
            }
        }

        /// <summary>
        /// Derived from the field, so the edit mode setter and RaiseEventsForSelectedPartChange
        /// raise it by hand.
        /// </summary>
        public bool IsTableEditableAndHasSelected => _isTableEditable && HasSelectedParts;

        public bool IsTableReadOnly => !_isTableEditable;

        #region Toggle Edit Mode Command

        /// <summary>
        /// Goes through the IsTableEditable setter, so switching on can still be refused while a
        /// search is active.
        /// </summary>
        private void ToggleEditMode()
        {
            if (!CanToggleEditMode()) return;
            IsTableEditable = !IsTableEditable;
        }

        private bool CanToggleEditMode()
        {
            return SelectedGroup != null;
        }

        public RelayCommand ToggleEditModeCommand
            => _toggleEditModeCommand ?? (_toggleEditModeCommand = new RelayCommand(ToggleEditMode, CanToggleEditMode));

        #endregion Toggle Edit Mode Command

        #region Expand All Parts Command

        private void ExpandAllParts()
        {
            if (!CanExpandAllParts()) return;
            PartCollection.ShowAllDetails();
        }

        /// <summary>
        /// ExpandAllParts and CollapseAllParts both need at least one row. AddNewPart and
        /// Group_PartAdded re-query both commands after adding a row.
        /// </summary>
        private bool CanExpandAllParts()
        {
            return PartCollection != null && PartCollection.Count > 0;
        }

        public RelayCommand ExpandAllPartsCommand
            => _expandAllPartsCommand ?? (_expandAllPartsCommand = new RelayCommand(ExpandAllParts, CanExpandAllParts));

        #endregion Expand All Parts Command

        #region Collapse All Parts Command

        private void CollapseAllParts()
        {
            if (!CanCollapseAllParts()) return;
            PartCollection.HideAllDetails();
        }

        private bool CanCollapseAllParts()
        {
            return PartCollection != null && PartCollection.Count > 0;
        }

        public RelayCommand CollapseAllPartsCommand
            => _collapseAllPartsCommand ?? (_collapseAllPartsCommand = new RelayCommand(CollapseAllParts, CanCollapseAllParts));

        #endregion

        #region New Part Command

        /// <summary>
        /// Creates a template with part number "0001", empty text fields, cost 0, unit Each and the
        /// default length units, and wraps it in a selected row. The part is added to the group
        /// before the row is added to the table. Group_PartAdded's deferred check later finds that
        /// row and does not add a second one.
        /// </summary>
        private void AddNewPart()
        {
            if (!CanAddNewPart()) return;
            var part = new PartTemplate("0001", string.Empty, 0.0, string.Empty, string.Empty, PartUnitOfMeasure.Each, LibraryPreferences.Default.DefaultLengthUnits);
            var item = new PartTemplateItem(this, SelectedGroup, part){IsSelected = true};
            SelectedGroup.AddPart(part);
            PartCollection.DeselectAll();
            PartCollection.Add(item);
            ExpandAllPartsCommand.RaiseCanExecuteChanged();
            CollapseAllPartsCommand.RaiseCanExecuteChanged();
        }

        private bool CanAddNewPart()
        {
            return IsTableEditable && 
                   PartCollection != null && 
                   SelectedGroup != null &&
                   !_isEditingCell;
        }

        /// <summary>
        /// Key.Add is the plus key on the numeric keypad. Because CanAddNewPart checks
        /// _isEditingCell, the command is unavailable while a cell is open.
        /// </summary>
        public GestureCommand NewPartCommand
            => _newPartCommand ?? (_newPartCommand = new GestureCommand(AddNewPart, CanAddNewPart, Key.Add));

        #endregion New Part Command

        #region Escape Key Command

        /// <summary>
        /// In edit mode, Escape first cancels an open cell edit. A later Escape, with no cell open,
        /// leaves edit mode, and leaving edit mode saves. DisableClipboardCutMode is called with
        /// true every time, in or out of edit mode.
        /// </summary>
        private void EscapeKey()
        {
            if (IsTableEditable)
            {
                if (_isEditingCell)
                    RequestEditMode(DataGridEditModeByRequestAction.Cancel);
                else
                    IsTableEditable = false;
            }

            PartCollection?.DisableClipboardCutMode(true);
        }

        public GestureCommand EscapeKeyCommand
            => _escapeKeyCommand ?? (_escapeKeyCommand = new GestureCommand(EscapeKey, Key.Escape));

        #endregion Escape Key Command

        #region Edit Mode Command

        /// <summary>
        /// F2 opens the current cell for editing when edit mode is on and no cell is open.
        /// Otherwise it requests edit mode through the setter, which may refuse.
        /// </summary>
        private void EditMode()
        {
            if (IsTableEditable)
            {
                if (!_isEditingCell)
                    RequestEditMode(DataGridEditModeByRequestAction.Begin);
            }
            else
            {
                IsTableEditable = true;
            }
        }

        public GestureCommand EditModeCommand
            => _editModeCommand ?? (_editModeCommand = new GestureCommand(EditMode, Key.F2));

        #endregion Edit Mode Command

        #region Start Cell Editing Command

        private void StartCellEditing()
        {
            // The grid reports the start and end of a cell edit through these two commands. Only
            // NewPartCommand reads the flag, so it is the only command re-queried.
            _isEditingCell = true;
            NewPartCommand.RaiseCanExecuteChanged();
        }

        public RelayCommand StartCellEditingCommand
            => _startCellEditingCommand ?? (_startCellEditingCommand = new RelayCommand(StartCellEditing));

        #endregion Start Cell Editing Command

        #region End Cell Editing Command

        private void EndCellEditing()
        {
            _isEditingCell = false;
            NewPartCommand.RaiseCanExecuteChanged();
        }

        public RelayCommand EndCellEditingCommand
            => _endCellEditingCommand ?? (_endCellEditingCommand = new RelayCommand(EndCellEditing));

        #endregion End Cell Editing Command

        #region Cut, Copy and Paste Parts

        #region Cut Command

        /// <summary>
        /// Marks the selected rows as cut and passes the shared id list, which Paste later reads to
        /// know which parts to take out of their groups. PasteCommand is re-queried afterwards.
        /// </summary>
        private void Cut(IInputElement inputElement)
        {
            if (!CanCut(inputElement)) return;
            PartCollection.EnableClipboardCutModeOnSelected(_cutUniqueIdList);
            PasteCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Cutting is only possible in edit mode; the input element argument is not consulted.
        /// </summary>
        private bool CanCut(IInputElement inputElement)
        {
            return IsTableEditable;
        }

        /// <remarks>Make sure input elements doesn't handle this gesture command before it reaches the main window.</remarks>>
        public GestureCommand<IInputElement> CutCommand
            => _cutCommand ?? (_cutCommand = new GestureCommand<IInputElement>(Cut, CanCut, Key.X, ModifierKeys.Control));

        #endregion Cut Command

        #region Copy Command

        /// <summary>
        /// Clears any pending cut first, so a copy made after a cut turns the next paste back into
        /// a plain copy. With no collection the table is left alone, but PasteCommand is still
        /// re-queried.
        /// </summary>
        private void Copy()
        {
            _cutUniqueIdList.Clear();
            PartCollection?.DisableClipboardCutMode(false);
            PartCollection?.CopySelectedToClipboard();
            PasteCommand.RaiseCanExecuteChanged();
        }

        /// <remarks>Make sure input elements doesn't handle this gesture command before it reaches the main window.</remarks>>
        public GestureCommand CopyCommand
            => _copyCommand ?? (_copyCommand = new GestureCommand(Copy, Key.C, ModifierKeys.Control));

        #endregion Copy Command

        #region Paste Command

        /// <summary>
        /// Needs edit mode, Unicode text on the clipboard, and at least one row parsed from that
        /// text for the selected group. When parts were cut, they are taken out of their groups
        /// before the pasted copies are added, so the net effect is a move.
        /// </summary>
        private void Paste()
        {
            if (!IsTableEditable)
            {
                UniformMessageBox.ShowError("Table is in read-only mode. Enable editing mode to paste from clipboard");
                return;
            }

            string content;
            // No text on the clipboard ends the paste without a message.
            if (!ClipboardEx.TryGetText(out content, TextDataFormat.UnicodeText))
                return;

            var items = PartTemplateItem.BuildFromClipboard(this, SelectedGroup, content).ToList();
            if (items.Count == 0)
                return;

            // If there are any cut rows they need to be removed and prepared to be pasted back.
            //  First get all the group members and determine the rows that need to be removed from the group.  If 
            //  any of the cut actions happened in another group then the member returned will be null and
            //  will not require removal but an item to paste back to the former group.
            if (_cutUniqueIdList.Count > 0)
            {
                // The member list is taken once and used for both the check and the removals. A
                // cut id that no member has any more yields null and is skipped; when several
                // members share an id, the first one found is used.
                var root = LibraryManager.Default.Library.Root;
                var allMembers = root.GetAllGroupMembers().ToList();

                // A cut part whose group references the paste target is refused, and the paste
                // stops before any part is removed or added.
                if (_cutUniqueIdList.Select(id => allMembers.FirstOrDefault(m => m.Template.UniqueId == id))
                                    .Any(m => m != null && m.Group.References(SelectedGroup)))
                {
                    UniformMessageBox.ShowError("Cut and paste in same group not allowed.");
                    return;
                }

                foreach (var uniqueId in _cutUniqueIdList)
                {
                    var member = allMembers.FirstOrDefault(m => m.Template.UniqueId == uniqueId);
                    if (member == null)
                        continue;

                    // Removing the part from its group raises PartRemoved, whose deferred handler
                    // drops the row if it is on show.
                    member.Group.RemovePart(member.Template);
                }

                // Clearing both the list and the clipboard keeps the same content from being
                // pasted again as a second move.
                _cutUniqueIdList.Clear();
                ClipboardEx.Clear();
            }

            PartCollection.DeselectAll();
            // The flag is set only around AddRange and reset to null right after, so it covers
            // just these additions.
            PartCollection.FlagState = DataGridFocusAndEditOnNewItemFlags.DoNotEditOnCollectionChange;
            PartCollection.AddRange(SelectedGroup, items);
            PartCollection.FlagState = null;
            PartCollectionView.Refresh();
        }

        /// <summary>
        /// Reads the clipboard again on each query. Only text that begins with
        /// PartTemplateItemCollection.ClipboardDataHeader counts, so any other text leaves Paste
        /// unavailable.
        /// </summary>
        private bool CanPaste()
        {
            string content;
            return IsTableEditable && 
                ClipboardEx.TryGetText(out content, TextDataFormat.UnicodeText) &&
                content.StartsWith(PartTemplateItemCollection.ClipboardDataHeader);
        }

        /// <remarks>Make sure input elements doesn't handle this gesture command before it reaches the main window.</remarks>>
        public GestureCommand PasteCommand
            => _pasteCommand ?? (_pasteCommand = new GestureCommand(Paste, CanPaste, Key.V, ModifierKeys.Control));

        #endregion Paste Command

        #endregion Cut, Copy and Paste Parts

        #region Remove Command

        /// <summary>
        /// None and Selected produce the same selected-parts wording, matching
        /// GetItemsByOperationFlag, which treats them alike.
        /// </summary>
        private static string GetRemoveMessage(ItemOperationFlag flag)
        {
            string which;
            switch (flag)
            {
                case ItemOperationFlag.None:
                    which = "the selected parts?";
                    break;
                case ItemOperationFlag.All:
                    which = "all parts";
                    break;
                case ItemOperationFlag.Selected:
                    which = "the selected parts?";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("flag", flag, null);
            }
            return string.Format("Are you sure you wish to remove {0}.", which);
        }

        /// <summary>
        /// Removes the chosen rows from their groups and from the table, then selects the row now
        /// sitting where the lowest removed row was. Example: in five rows, removing indexes 2 and
        /// 3 leaves three rows. The saved index 2 is at least the new last index, 2, so it stays 2
        /// and selects the row that was at index 4. Removing every row leaves the index at -1, and
        /// focus is requested with no target.
        /// </summary>
        private void Remove(ItemOperationFlag flag)
        {
            if (!CanRemove(flag)) return;

            if (UniformMessageBox.ShowConfirmation(GetRemoveMessage(flag)) == MessageBoxResult.No) 
                return;
            
            var items = GetItemsByOperationFlag(flag).ToList();

            // Keep the currently selected index for removal and selection.
            var selectedIndex = items.Select(i => PartCollection.IndexOf(i)).OrderBy(i => i).FirstOrDefault();

            foreach (var item in items)
            {
                item.Group.RemovePart(item.Template);
                // The row is removed here directly, so the deferred Group_PartRemoved handler
                // later finds no matching row.
                PartCollection.Remove(item);
            }

            if (selectedIndex >= PartCollection.Count - 1)
                selectedIndex = PartCollection.Count - 1;
            if (selectedIndex >= 0)
            {
                var newItem = PartCollection.ElementAt(selectedIndex);
                newItem.IsSelected = true;
                RequestFocus(new DataGridFocusCellEventArgs(newItem, _currentCell.Column));
            }
            else
            {
                RequestFocus(EventArgs.Empty);
            }
        }

        private bool CanRemove(ItemOperationFlag flag)
        {
            return IsTableEditable && CanOperateWithFlag(flag);
        }

        public GestureCommand<ItemOperationFlag> RemoveCommand
            => _removeCommand ?? (_removeCommand = new GestureCommand<ItemOperationFlag>(Remove, CanRemove, Key.Delete));

        #endregion Remove Command

        #endregion Table and Cell editing

        #region Vendor History

        /// <summary>
        /// Lists each distinct vendor among all parts in the library, behind a leading empty entry.
        /// The list is built once per context and then kept.
        /// </summary>
        private static ObservableCollection<string> BuildVendorHistory()
        {
            if (!LibraryExists)
                return null;

            var list = LibraryManager.Default.Library.Root.GetAllParts().Select(p => p.Vendor).Distinct();
            return new ObservableCollection<string>( new [] { string.Empty }.Concat(list));
        }

        public ObservableCollection<string> VendorHistory => _vendorHistory ?? (_vendorHistory = BuildVendorHistory());

        private ICollectionView BuildVendorHistoryView()
        {
            if (VendorHistory == null)
                return null;

            // An empty property path sorts the strings by their own value, so the empty entry
            // sorts first.
            var view = CollectionViewSource.GetDefaultView(VendorHistory);
            if (view.CanSort)
                view.SortDescriptions.Add(new SortDescription(string.Empty, ListSortDirection.Ascending));

            return view;
        }

        public ICollectionView VendorHistoryView => _vendorHistoryView ?? (_vendorHistoryView = BuildVendorHistoryView());

        #endregion Vendor History

        #region Copy, Clear and Change

        #region Copy, Clear and Change - Auxiliaries

        /// <summary>
        /// Selected and None mean the selected rows when any exist. All, or any flag when nothing
        /// is selected, means every row in PartCollection, including rows the search filter hides
        /// from the view.
        /// </summary>
        private IEnumerable<PartTemplateItem> GetItemsByOperationFlag(ItemOperationFlag flag)
        {
            return HasSelectedParts && (flag == ItemOperationFlag.Selected || flag == ItemOperationFlag.None)
                       ? PartCollection.Selected
                       : PartCollection;
        }

        /// <summary>
        /// Puts one value per line on the clipboard as Unicode text. Line breaks are trimmed from
        /// both ends: values A, empty, B give A, a blank line, then B, while an empty first value
        /// disappears entirely. When distinct is set, repeated values are dropped.
        /// </summary>
        private void CopyPartTemplatePropertyToClipboard(ItemOperationFlag flag, Func<PartTemplateItem, string> valueSelector, bool distinct = false)
        {
            var builder = new StringBuilder();
            var values = GetItemsByOperationFlag(flag).Select(valueSelector.Invoke);
            if (distinct)
                values = values.Distinct();
            foreach (var value in values)
                builder.AppendLine(value);
            
            ClipboardEx.SetText(builder.ToString().Trim('\n', '\r'), TextDataFormat.UnicodeText);
        }

        /// <summary>
        /// Every operation needs at least one row. Selected also needs a selected row, while None
        /// and All pass as soon as rows exist. Unknown flag values throw.
        /// </summary>
        private bool CanOperateWithFlag(ItemOperationFlag flag)
        {
            if (PartCollection == null || PartCollection.Count <= 0)
                return false;

            switch (flag)
            {
                case ItemOperationFlag.None:
                    return true;
                case ItemOperationFlag.All:
                    return true;
                case ItemOperationFlag.Selected:
                    return PartCollection.Selected.Any();
                default:
                    throw new ArgumentOutOfRangeException("flag", flag, null);
            }
        }

        private bool CanClearPropertyFromPartTemplate(ItemOperationFlag flag)
        {
            return IsTableEditable && CanOperateWithFlag(flag);
        }

        private static string GetClearPropertyMessage(string category, ItemOperationFlag flag)
        {
            string which;
            switch (flag)
            {
                case ItemOperationFlag.None:
                    which = "the selected parts?";
                    break;
                case ItemOperationFlag.All:
                    which = "all parts";
                    break;
                case ItemOperationFlag.Selected:
                    which = "the selected parts?";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("flag", flag, null);
            }
            return string.Format("Are you sure you wish to clear the {0} of {1}.", category, which);
        }

        #endregion Copy, Clear and Change - Auxiliaries

        #region Part Number Copy

        private void CopyPartNumber(ItemOperationFlag flag)
        {
            if (!CanOperateWithFlag(flag)) return;
            CopyPartTemplatePropertyToClipboard(flag, i => i.UniqueId);
        }

        public RelayCommand<ItemOperationFlag> CopyPartNumberCommand
            => _copyPartNumberCommand ?? (_copyPartNumberCommand = new RelayCommand<ItemOperationFlag>(CopyPartNumber, CanOperateWithFlag));

        #endregion

        #region Description Commands

        private void CopyDescription(ItemOperationFlag flag)
        {
            if (!CanOperateWithFlag(flag)) return;
            CopyPartTemplatePropertyToClipboard(flag, i => i.Description);
        }

        public RelayCommand<ItemOperationFlag> CopyDescriptionCommand
            => _copyDescriptionCommand ?? (_copyDescriptionCommand = new RelayCommand<ItemOperationFlag>(CopyDescription, CanOperateWithFlag));

        /// <summary>
        /// Each Clear command needs edit mode, asks for confirmation, then writes an empty value to
        /// every affected row. When the flag selects all rows, rows hidden by the search filter are
        /// included.
        /// </summary>
        private void ClearDescription(ItemOperationFlag flag)
        {
            if (!CanClearPropertyFromPartTemplate(flag)) return;
            if (UniformMessageBox.ShowConfirmation(GetClearPropertyMessage("description", flag)) == MessageBoxResult.No)
                return;
            foreach (var item in GetItemsByOperationFlag(flag))
                item.Description = string.Empty;
        }

        public RelayCommand<ItemOperationFlag> ClearDescriptionCommand
            => _clearDescriptionCommand ?? (_clearDescriptionCommand = new RelayCommand<ItemOperationFlag>(ClearDescription, CanClearPropertyFromPartTemplate));

        #endregion Description Commands

        #region Cost Commands

        private void CopyCost(ItemOperationFlag flag)
        {
            if (!CanOperateWithFlag(flag)) return;
            // Written with the invariant culture, so a cost of 12.5 is always "12.5", the same
            // text form the search filter matches against.
            CopyPartTemplatePropertyToClipboard(flag, i => i.Cost.ToString(CultureInfo.InvariantCulture));
        }

        public RelayCommand<ItemOperationFlag> CopyCostCommand
            => _copyCostCommand ?? (_copyCostCommand = new RelayCommand<ItemOperationFlag>(CopyCost, CanOperateWithFlag));

        private void ClearCost(ItemOperationFlag flag)
        {
            if (!CanClearPropertyFromPartTemplate(flag)) return;
            if (UniformMessageBox.ShowConfirmation(GetClearPropertyMessage("cost", flag)) == MessageBoxResult.No)
                return;
            foreach (var item in GetItemsByOperationFlag(flag))
                item.Cost = 0;
        }

        public RelayCommand<ItemOperationFlag> ClearCostCommand
            => _clearCostCommand ?? (_clearCostCommand = new RelayCommand<ItemOperationFlag>(ClearCost, CanClearPropertyFromPartTemplate));
        #endregion Cost Commands

        #region Vendor Commands

        /// <summary>
        /// Changes every row in PartCollection, whether selected or not and whether shown or hidden
        /// by the search filter.
        /// </summary>
        private void ChangeAllVendor(string vendor)
        {
            foreach (var item in PartCollection)
                item.Vendor = vendor;
        }

        public RelayCommand<string> ChangeAllVendorCommand
            => _changeAllVendorCommand ?? (_changeAllVendorCommand = new RelayCommand<string>(ChangeAllVendor));

        private void ChangeSelectedVendor(string vendor)
        {
            // Only selected rows change; with no selection nothing is written.
            if (!HasSelectedParts) return;
            foreach (var item in PartCollection.Selected)
                item.Vendor = vendor;

            // Must refresh if grouping by property 
            if (PartCollectionView.GroupDescriptions.OfType<PropertyGroupDescription>().Any(d => d.PropertyName == "Vendor"))
                PartCollectionView.Refresh();
        }

        public RelayCommand<string> ChangeSelectedVendorCommand
            => _changeSelectedVendorCommand ?? (_changeSelectedVendorCommand = new RelayCommand<string>(ChangeSelectedVendor));
        

        private void CopyVendor(ItemOperationFlag flag)
        {
            if (!CanOperateWithFlag(flag)) return;
            // Each vendor appears once, so rows from Acme, Acme and Bolt copy as two lines.
            CopyPartTemplatePropertyToClipboard(flag, i => i.Vendor, true);
        }

        public RelayCommand<ItemOperationFlag> CopyVendorCommand
            => _copyVendorCommand ?? (_copyVendorCommand = new RelayCommand<ItemOperationFlag>(CopyVendor, CanOperateWithFlag));

        private void ClearVendor(ItemOperationFlag flag)
        {
            if (!CanClearPropertyFromPartTemplate(flag)) return;
            if (UniformMessageBox.ShowConfirmation(GetClearPropertyMessage("vendor", flag)) == MessageBoxResult.No)
                return;
            foreach (var item in GetItemsByOperationFlag(flag))
                item.Vendor = "";
        }

        public RelayCommand<ItemOperationFlag> ClearVendorCommand
            => _clearVendorCommand ?? (_clearVendorCommand = new RelayCommand<ItemOperationFlag>(ClearVendor, CanClearPropertyFromPartTemplate));
        #endregion Vendor Commands

        #region Vendor Stock Number Commands

        private void CopyVendorStockNumber(ItemOperationFlag flag)
        {
            if (!CanOperateWithFlag(flag)) return;
            CopyPartTemplatePropertyToClipboard(flag, i => i.VendorStockNumber);
        }

        public RelayCommand<ItemOperationFlag> CopyVendorStockNumberCommand
            => _copyVendorStockNumberCommand ?? (_copyVendorStockNumberCommand = new RelayCommand<ItemOperationFlag>(CopyVendorStockNumber, CanOperateWithFlag));

        private void ClearVendorStockNumber(ItemOperationFlag flag)
        {
            if (!CanClearPropertyFromPartTemplate(flag)) return;
            if (UniformMessageBox.ShowConfirmation(GetClearPropertyMessage("vendor stock number", flag)) == MessageBoxResult.No)
                return;
            foreach (var item in GetItemsByOperationFlag(flag))
                item.VendorStockNumber = string.Empty;
        }

        public RelayCommand<ItemOperationFlag> ClearVendorStockNumberCommand
            => _clearVendorStockNumberCommand ?? (_clearVendorStockNumberCommand = new RelayCommand<ItemOperationFlag>(ClearVendorStockNumber, CanClearPropertyFromPartTemplate));
        #endregion Vendor Stock Number Commands

        #region Unit of Measure Commands

        /// <summary>
        /// Same rule as ChangeAllVendor: every row in PartCollection gets the new unit of measure.
        /// </summary>
        private void ChangeAllUnitOfMeasure(PartUnitOfMeasure measure)
        {
            foreach (var item in PartCollection)
                item.UnitOfMeasure = measure;
        }

        public RelayCommand<PartUnitOfMeasure> ChangeAllUnitOfMeasureCommand
            => _changeAllUnitOfMeasureCommand ?? (_changeAllUnitOfMeasureCommand = new RelayCommand<PartUnitOfMeasure>(ChangeAllUnitOfMeasure));

        private void ChangeSelectedUnitOfMeasure(PartUnitOfMeasure measure)
        {
            if (!HasSelectedParts) return;
            foreach (var item in PartCollection.Selected)
                item.UnitOfMeasure = measure;
        }

        public RelayCommand<PartUnitOfMeasure> ChangeSelectedUnitOfMeasureCommand
            => _changeSelectedUnitOfMeasureCommand ?? (_changeSelectedUnitOfMeasureCommand = new RelayCommand<PartUnitOfMeasure>(ChangeSelectedUnitOfMeasure));
        #endregion Unit of Measure Commands

        #region Length Units Commands

        /// <summary>
        /// Same rule as ChangeAllVendor: every row in PartCollection gets the new length units.
        /// </summary>
        private void ChangeAllLengthUnits(LengthUnits units)
        {
            foreach (var item in PartCollection)
                item.LengthUnits = units;
        }

        public RelayCommand<LengthUnits> ChangeAllLengthUnitsCommand
            => _changeAllLengthUnitsCommand ?? (_changeAllLengthUnitsCommand = new RelayCommand<LengthUnits>(ChangeAllLengthUnits));

        private void ChangeSelectedLengthUnits(LengthUnits units)
        {
            if (!HasSelectedParts) return;
            foreach (var item in PartCollection.Selected)
                item.LengthUnits = units;
        }

        public RelayCommand<LengthUnits> ChangeSelectedLengthUnitsCommand
            => _changeSelectedLengthUnitsCommand ?? (_changeSelectedLengthUnitsCommand = new RelayCommand<LengthUnits>(ChangeSelectedLengthUnits));
        #endregion Length Units Commands


        #endregion Copy, Clear and Change

        #region Search Template

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                // SearchCommand depends on the text not being blank, so it is re-queried on every
                // change.
                Set(() => SearchString, ref _searchString, value);
                SearchCommand.RaiseCanExecuteChanged();
            }
        }

        public bool HasSearchString => !string.IsNullOrWhiteSpace(SearchString);

        /// <summary>
        /// Runs the search when Return is pressed and the text is not blank. For other keys the
        /// event is left unhandled.
        /// </summary>
        private void SearchStringKeyDown(KeyEventArgs e)
        {
            if (e.Key != Key.Return || e.Key != Key.Return || !CanSearch())
                return;

            Search();
        }

        public RelayCommand<KeyEventArgs> SearchStringKeyDownCommand
            => _searchStringKeyDownCommand ?? (_searchStringKeyDownCommand = new RelayCommand<KeyEventArgs>(SearchStringKeyDown));

        /// <summary>
        /// Example: with no group selected and a root whose TotalGroupCount is 12, the text reads
        /// "Searching in 12 groups.". The SelectedGroup setter raises this property again.
        /// </summary>
        public string SearchLocationString
        {
            get
            {
                if (!LibraryExists)
                    return "No library loaded.";
                return SelectedGroup == null 
                    ? $"Searching in {LibraryManager.Default.Library.Root.TotalGroupCount} groups." 
                    : $"Searching in: {SelectedGroup.Name}";
            }
        }

        public SearchFields SearchFields
        {
            get { return _searchFields; }
            set { Set(() => SearchFields, ref _searchFields, value); }
        }

        /// <summary>
        /// Flips one flag: with All set, toggling Cost removes just the Cost bit and leaves the
        /// rest. A running search is rebuilt so the filter uses the new fields; otherwise the
        /// change waits for the next search.
        /// </summary>
        private void ToggleSearchFields(SearchFields fields)
        {
            if (SearchFields.HasFlag(fields))
                SearchFields &= ~fields;
            else
                SearchFields |= fields;

            if (_isSearching)
                InvalidatePartCollection();
        }

        public RelayCommand<SearchFields> ToggleSearchFieldsCommand
            => _toggleSearchFieldsCommand ?? (_toggleSearchFieldsCommand = new RelayCommand<SearchFields>(ToggleSearchFields));

        public bool IsSearching
        {
            get { return _isSearching; }
            private set
            {
                Set(() => IsSearching, ref _isSearching, value);

                SearchCommand.RaiseCanExecuteChanged();
                ClearSearchCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsSearchingAll
        {
            get { return _isSearchingAll; }
            private set { Set(() => IsSearchingAll, ref _isSearchingAll, value); }
        }

        #region Search Command

        /// <summary>
        /// Both flags are set before the invalidation, so GetPartCollection and the view build see
        /// the search state. With no group selected, the whole library is searched.
        /// </summary>
        private void Search()
        {
            IsSearching = true;
            IsSearchingAll = SelectedGroup == null;
            InvalidatePartCollection();
        }

        private bool CanSearch()
        {
            return HasSearchString;
        }

        public RelayCommand SearchCommand
            => _searchCommand ?? (_searchCommand = new RelayCommand(Search, CanSearch));

        #endregion Search Command
        #region Clear Search Command

        /// <summary>
        /// The flags are cleared before the text and the rebuild, so the rebuilt table shows the
        /// selected group's own parts again, or nothing at the root.
        /// </summary>
        private void ClearSearch()
        {
            IsSearching = false;
            IsSearchingAll = false;
            SearchString = "";
            InvalidatePartCollection();
        }

        private bool CanClearSearch()
        {
            return IsSearching;
        }

        public RelayCommand ClearSearchCommand
            => _clearSearchCommand ?? (_clearSearchCommand = new RelayCommand(ClearSearch, CanClearSearch));

        #endregion Clear Search Command

        #endregion Search Template

        #region Exit Command


        /// <summary>
        /// Raised by ExitCommand. Closing the window is left to whoever subscribes, and nothing
        /// happens if no one does.
        /// </summary>
        public event EventHandler CloseRequested;
        private void Exit()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        public RelayCommand ExitCommand
            => _exitCommand ?? (_exitCommand = new RelayCommand(Exit));

        #endregion Exit Command
    }
}
