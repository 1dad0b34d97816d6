/*
 * Wires the library window's commands for material groups and materials to the server API, the
 * clipboard and the application settings. Each command is created on first access and guarded by a
 * Can method that WPF polls; most execute paths re-check that guard before acting. Group,
 * material, remove and drop actions build a group path from the selected group and call ServerApi,
 * and are skipped when ServerApi is null. Cut and paste share _cutMaterialIds and _cutGroupPath
 * between calls, so a paste moves the cut materials instead of adding copies. Sort and filter
 * commands only write AppSettings.Default; the settings change handlers then reload the list
 * through GetMaterials.
 */
using System.ComponentModel;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Media.Animation;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Command;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.MaterialLibrary.Editor.Grouping;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;
using Quaneren.MaterialLibrary.Editor.WorkspaceManagement;
using Quaneren.Presentation.Core.Clipboard;
using System.Collections.Generic;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.Presentation.Core.Behaviors;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public partial class LibraryWindowContext : Quaneren.Core.ObservableObject, IPanelContentHost, IScrollIntoViewDataContext
    {
        #region Selected Group Item Commands

        #region Add To Selected Group Command

        /// <summary>
        /// Adds a group under the selected group; with no group selected it shows a warning and
        /// returns without adding.
        /// </summary>
        void AddToSelectedGroup()
        {
            if (!CanAddToSelectedGroup())
            {
                UniformMessageBox.ShowWarning(Properties.Resources.NotConnectedToServerWarning);
                return;
            }

            AddGroup(SelectedGroupItem);
        }
        bool CanAddToSelectedGroup() { return SelectedGroupItem != null; }

        /// <summary>
        /// Gets the AddToSelectedGroupCommand.
        /// </summary>
        public RelayCommand AddToSelectedGroupCommand
        {
            // Created lazily and cached; the false argument is MvvmLight's keepTargetAlive flag,
            // so the command keeps only weak references to its delegates.
            get { return _addToSelectedGroupCommand ?? (_addToSelectedGroupCommand = new RelayCommand(AddToSelectedGroup, CanAddToSelectedGroup, false)); }
        }

        #endregion // Add To Selected Group Command

        #region Rename Selected Group Command

        /// <summary>
        /// Starts in-place renaming by setting IsRenaming on the selected group; the rename itself
        /// is finished elsewhere.
        /// </summary>
        void RenameSelectedGroup()
        {
            if (!CanRenameSelectedGroup())
            {
                UniformMessageBox.ShowWarning(Properties.Resources.NotConnectedToServerWarning);
                return;
            }

            SelectedGroupItem.IsRenaming = true;
        }
        /// <summary>
        /// Returns false while a rename is already in progress, so the command stays disabled until
        /// IsRenaming goes back to false.
        /// </summary>
        bool CanRenameSelectedGroup() { return SelectedGroupItem != null && !SelectedGroupItem.IsRenaming; }

        /// <summary>
        /// Gets the RenameSelectedGroupCommand.
        /// </summary>
        public RelayCommand RenameSelectedGroupCommand
        {
            get { return _renameSelectedGroupCommand ?? (_renameSelectedGroupCommand = new RelayCommand(RenameSelectedGroup, CanRenameSelectedGroup, false)); }
        }

        #endregion // Rename Selected Group Command

        #region Remove Selected Group Command

        /// <summary>
        /// Sends the removal only when the user answers Yes; any other answer returns before
        /// ServerApi is called.
        /// </summary>
        private void RemoveGroup(MaterialGroupItem item)
        {
            if (UniformMessageBox.ShowConfirmation(Properties.Resources.RemoveGroupConfirmation, MessageBoxButton.YesNo) != MessageBoxResult.Yes) { return; }

            ServerApi?.RemoveMaterialGroup(GetMaterialGroupPath(item));
        }

        /// <summary>
        /// Shows a warning when no group is selected; otherwise it passes the selected group to
        /// RemoveGroup, which asks for confirmation.
        /// </summary>
        void RemoveSelectedGroup()
        {
            if (!CanRemoveSelectedGroup())
            {
                UniformMessageBox.ShowWarning(Properties.Resources.NotConnectedToServerWarning);
                return;
            }

            RemoveGroup(SelectedGroupItem);
        }
        bool CanRemoveSelectedGroup() { return SelectedGroupItem != null; }

        /// <summary>
        /// Gets the RemoveSelectedGroupCommand.
        /// </summary>
        public RelayCommand RemoveSelectedGroupCommand
        {
            get { return _removeSelectedGroupCommand ?? (_removeSelectedGroupCommand = new RelayCommand(RemoveSelectedGroup, CanRemoveSelectedGroup, false)); }
        }

        #endregion // Remove Selected Group Command

        #region Move Selected Group To Root Command

        /// <summary>
        /// Moves the selected group to the top level through the server, using the group's path as
        /// its key.
        /// </summary>
        void MoveSelectedGroupToRoot()
        {
            if (!CanMoveSelectedGroupToRoot())
            {
                UniformMessageBox.ShowWarning(Properties.Resources.NotConnectedToServerWarning);
                return;
            }

            ServerApi?.MoveMaterialGroupToRoot(GetMaterialGroupPath(SelectedGroupItem));
        }
        /// <summary>
        /// Both a selected group and the group's own CanMoveToRoot check are required.
        /// </summary>
        bool CanMoveSelectedGroupToRoot() { return SelectedGroupItem != null && SelectedGroupItem.CanMoveToRoot(); }

        /// <summary>
        /// Gets the MoveSelectedGroupToRootCommand.
        /// </summary>
        public RelayCommand MoveSelectedGroupToRootCommand
        {
            get { return _moveSelectedGroupToRootCommand ?? (_moveSelectedGroupToRootCommand = new RelayCommand(MoveSelectedGroupToRoot, CanMoveSelectedGroupToRoot, false)); }
        }

        #endregion // Move Selected Group To Root Command

        #endregion // Selected Group Item Commands

        #region Add Material Command

        /// <summary>
        /// Asks the server to create a new material template in the selected group; with no group
        /// selected it returns without doing anything.
        /// </summary>
        void AddMaterial()
        {
            if (!CanAddMaterial()) { return; }

            ServerApi?.AddMaterialTemplate(GetMaterialGroupPath(SelectedGroupItem));
        }
        bool CanAddMaterial() { return SelectedGroupItem != null; }

        /// <summary>
        /// Gets the AddMaterialCommand.
        /// </summary>
        public GestureCommand AddMaterialCommand
        {
            get
            {
                // Bound to Ctrl+N; no mouse gesture is attached.
                return _addMaterialCommand ?? (_addMaterialCommand = new GestureCommand(AddMaterial, CanAddMaterial, Key.N, ModifierKeys.Control, MouseAction.None));
            }
        }

        #endregion // Add Material Command

        #region Cut, Copy, Paste Commands

        /// <summary>
        /// Ends a pending cut: clears the IsCutting mark on each cut item, forgets the cut ids and
        /// source path, and clears the clipboard.
        /// </summary>
        private void CancelCuttingMaterials()
        {
            // With no cut pending this returns at once, so the clipboard is left as it is.
            if (!_cutMaterialIds.Any()) { return; }

            foreach (var materialId in _cutMaterialIds)
            {
                // Ids whose item is no longer in MaterialCollection are skipped; they are still
                // removed from the cut list below.
                var item = MaterialCollection.FirstOrDefault(i => i.Template.MaterialId.Equals(materialId));

                if (item != null) { item.IsCutting = false; }
            }
            _cutMaterialIds.Clear();

            _cutGroupPath = null;

            // The clipboard is cleared only when it holds this editor's material format, so text
            // or data copied from other programs is kept.
            if (ClipboardEx.ContainsData(MaterialCollectionClipboardFormat))
            {
                ClipboardEx.Clear();
            }
        }

        /// <summary>
        /// Writes the selected templates to the clipboard as serialized text in
        /// MaterialCollectionClipboardFormat.
        /// </summary>
        private void SetClipboardWithSelectedMaterials()
        {
            var templates = MaterialCollection.Where(i => i.IsSelected).Select(i => i.Template).ToList().AsReadOnly();

            // Returns without touching the clipboard when nothing is selected or the serialized
            // text is blank.
            if (templates.Count == 0) { return; }

            var text = Library.GetSerializedMaterialCollectionText(templates);
            if (string.IsNullOrWhiteSpace(text)) { return; }

            ClipboardEx.SetData(MaterialCollectionClipboardFormat, text);

            // Cut availability depends on the IsCutting flags and paste availability depends on
            // the clipboard, so both commands are told to re-query.
            CutMaterialsCommand.RaiseCanExecuteChanged();
            PasteMaterialsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A new cut first cancels any earlier one, so only one set of cut materials and one source
        /// group exist at a time.
        /// </summary>
        void CutMaterials()
        {
            if (!CanCutMaterials()) { return; }
            CancelCuttingMaterials();

            foreach (var item in MaterialCollection.Where(i => i.IsSelected))
            {
                item.IsCutting = true;

                _cutMaterialIds.Add(item.Template.MaterialId);
            }
            // The source group is recorded so PasteMaterials can tell whether the target is the
            // same group.
            _cutGroupPath = GetMaterialGroupPath(SelectedGroupItem);

            // The IsCutting flags are set before this call, so the CanExecute re-query it triggers
            // already sees them.
            SetClipboardWithSelectedMaterials();
        }
        /// <summary>
        /// True when at least one selected item is not already cut; for example, three selected
        /// items that are all cut give false.
        /// </summary>
        bool CanCutMaterials()
        {
            return MaterialCollection.Any(i => i.IsSelected && !i.IsCutting);
        }

        /// <summary>
        /// Gets the CutMaterialsCommand.
        /// </summary>
        public GestureCommand CutMaterialsCommand
        {
            get { return _cutMaterialsCommand ?? (_cutMaterialsCommand = new GestureCommand(CutMaterials, CanCutMaterials, Key.X, ModifierKeys.Control, MouseAction.None)); }
        }

        /// <summary>
        /// Copying cancels any pending cut first, so a later paste adds copies instead of moving
        /// the earlier cut items.
        /// </summary>
        void CopyMaterials()
        {
            if (!CanCopyMaterials()) { return; }
            CancelCuttingMaterials();

            SetClipboardWithSelectedMaterials();
        }
        bool CanCopyMaterials()
        {
            return MaterialCollection.Any(i => i.IsSelected);
        }

        /// <summary>
        /// Gets the CopyMaterialsCommand.
        /// </summary>
        public GestureCommand CopyMaterialsCommand
        {
            get { return _copyMaterialsCommand ?? (_copyMaterialsCommand = new GestureCommand(CopyMaterials, CanCopyMaterials, Key.C, ModifierKeys.Control, MouseAction.None)); }
        }

        /// <summary>
        /// Pastes into the selected group: a pending cut is moved there by id, otherwise the
        /// clipboard text is sent to be added as new templates.
        /// </summary>
        void PasteMaterials()
        {
            if (!CanPasteMaterials()) { return; }

            string materialGroupPath = GetMaterialGroupPath(SelectedGroupItem);

            // If the clipboard cannot supply the format, the method returns without a message;
            // blank text gets a warning instead.
            if (!ClipboardEx.TryGetData(MaterialCollectionClipboardFormat, out string text))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(text))
            {
                UniformMessageBox.ShowWarning(Properties.Resources.FailedClipboardWarning);
                return;
            }

            // A non-empty cut list means the clipboard came from CutMaterials, so the materials
            // are moved rather than duplicated.
            if (_cutMaterialIds.Any())
            {
                // Pasting into the group the items were cut from would not move anything, so the
                // cut is simply cancelled; an ordinal compare treats two null paths as equal.
                if (string.CompareOrdinal(_cutGroupPath, materialGroupPath) == 0)
                {
                    CancelCuttingMaterials();
                    return;
                }

                // After the move request the cut ids and source path are cleared, so the cut is
                // used for one move only.
                ServerApi?.MoveMaterialTemplates(_cutMaterialIds, materialGroupPath);
                _cutMaterialIds.Clear();
                _cutGroupPath = null;

                return;
            }

            // Copy path: the serialized template text itself is sent, so the server gets the
            // clipboard content rather than ids.
            ServerApi?.AddMaterialTemplates(text, materialGroupPath);
        }
        /// <summary>
        /// Polled by WPF; it needs a target group and clipboard data in the editor's format.
        /// </summary>
        bool CanPasteMaterials() { return (SelectedGroupItem != null && ClipboardEx.ContainsData(MaterialCollectionClipboardFormat)); }

        /// <summary>
        /// Gets the PasteMaterialsCommand.
        /// </summary>
        public GestureCommand PasteMaterialsCommand
        {
            get { return _pasteMaterialsCommand ?? (_pasteMaterialsCommand = new GestureCommand(PasteMaterials, CanPasteMaterials, Key.V, ModifierKeys.Control, MouseAction.None)); }
        }

        /// <summary>
        /// Cancels only a pending cut; the command has no CanExecute, so it is always enabled.
        /// </summary>
        private void Cancel()
        {
            CancelCuttingMaterials();
        }

        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(Cancel, false)); }
        }
        #endregion // Cut, Copy, Paste Commands

        #region Selection Commands

        #region Select All Materials Command

        /// <summary>
        /// Selects every material in the list and then runs the single-selection update through
        /// OnSelectedMaterialTemplateItem.
        /// </summary>
        void SelectAllMaterials()
        {
            if (!CanSelectAllMaterials()) { return; }
            // Called before the selection changes, the same as in DeselectAllMaterials.
            ConfirmAnyMaterialChanges();

            MaterialCollection.ForEach(i => i.ChangeSelectionState(true));

            OnSelectedMaterialTemplateItem();
            // SelectedMaterialCount has no change notification of its own, so it is raised here.
            RaisePropertyChanged(() => SelectedMaterialCount);
        }
        bool CanSelectAllMaterials()
        {
            // Enabled only while at least one item is unselected, so Ctrl+A does nothing once all
            // items are selected.
            return MaterialCollection.Any(i => !i.IsSelected);
        }

        /// <summary>
        /// Gets the SelectAllMaterialsCommand.
        /// </summary>
        public GestureCommand SelectAllMaterialsCommand
        {
            get { return _selectAllMaterialsCommand ?? (_selectAllMaterialsCommand = new GestureCommand(SelectAllMaterials, CanSelectAllMaterials, Key.A, ModifierKeys.Control, MouseAction.None)); }
        }

        #endregion // Select All Materials Command

        #region Deselect All Materials Command

        /// <summary>
        /// Clears the selection and empties ConsolidationContext instead of running the
        /// selected-item update that SelectAllMaterials runs.
        /// </summary>
        void DeselectAllMaterials()
        {
            if (!CanDeselectAllMaterials()) { return; }
            ConfirmAnyMaterialChanges();

            MaterialCollection.ForEach(i => i.ChangeSelectionState(false));

            ConsolidationContext.ClearItems();
            RaisePropertyChanged(() => SelectedMaterialCount);
        }
        bool CanDeselectAllMaterials()
        {
            return MaterialCollection.Any(i => i.IsSelected);
        }

        /// <summary>
        /// Gets the DeselectAllMaterialsCommand.
        /// </summary>
        public GestureCommand DeselectAllMaterialsCommand
        {
            // Bound to Ctrl+Shift+A, the counterpart of Ctrl+A for select all.
            get { return _deselectAllMaterialsCommand ?? (_deselectAllMaterialsCommand = new GestureCommand(DeselectAllMaterials, CanDeselectAllMaterials, Key.A, ModifierKeys.Control | ModifierKeys.Shift, MouseAction.None)); }
        }

        #endregion // Deselect All Materials Command

        #endregion // Selection Commands

        #region Remove Material Template(s) Commands

        #region Remove Selected Commands

        /// <summary>
        /// Removes the selected materials after one confirmation for the whole set.
        /// </summary>
        void RemoveSelectedMaterials()
        {
            if (!CanRemoveSelectedMaterials()) { return; }
            // The texture picker is hidden before the prompt, so it stays hidden even when the
            // user answers No.
            ConsolidationContext.IsShowingTexturePicker = false;

            // The list is copied here so the confirmation and the id list below see the same
            // items.
            var materialCollection = MaterialCollection.Where(i => i.IsSelected).ToList();
            // With one item the message names its MaterialId and FriendlyName; with two or more a
            // general plural message is used.
            if (UniformMessageBox.ShowConfirmation(
                    materialCollection.Count == 1 ? string.Format(Properties.Resources.RemoveSelectedMaterialConfirmation, materialCollection[0].Template.MaterialId, materialCollection[0].Template.FriendlyName) : Properties.Resources.RemoveSelectedMaterailsConfirmation,
                    MessageBoxButton.YesNo) == MessageBoxResult.No) { return; }

            // Ids are joined with newlines, for example "A", "B", "C" becomes "A\nB\nC". Aggregate
            // needs at least one element, and the Can check ensures there is one.
            ServerApi?.RemoveMaterialTemplates(materialCollection.Select(i => i.Template.MaterialId).Aggregate((i1, i2) => i1 + "\n" + i2));
        }
        bool CanRemoveSelectedMaterials()
        {
            return MaterialCollection.Any(i => i.IsSelected);
        }

        /// <summary>
        /// Gets the RemoveSelectedMaterialsCommand.
        /// </summary>
        public GestureCommand RemoveSelectedMaterialsCommand
        {
            // Delete removes the selection; Shift+Delete, further down, removes every material in
            // the list.
            get { return _removeSelectedMaterialsCommand ?? (_removeSelectedMaterialsCommand = new GestureCommand(RemoveSelectedMaterials, CanRemoveSelectedMaterials, Key.Delete, ModifierKeys.None, MouseAction.None)); }
        }

        #endregion // Remove Selected Commands

        #region Remove Command

        /// <summary>
        /// Removes one given item after confirmation. It does not call CanRemoveMaterial itself, so
        /// callers must check membership first.
        /// </summary>
        public void RemoveMaterial(LibraryTemplateItem item)
        {
            if (UniformMessageBox.ShowConfirmation(string.Format(Properties.Resources.RemoveSelectedMaterialConfirmation, item.Template.MaterialId, item.Template.FriendlyName), MessageBoxButton.YesNo) == MessageBoxResult.No) { return; }

            ServerApi?.RemoveMaterialTemplates(item.Template.MaterialId);
        }
        /// <summary>
        /// True only for items currently held in MaterialCollection.
        /// </summary>
        public bool CanRemoveMaterial(LibraryTemplateItem item)
        {
            return MaterialCollection.Contains(item);
        }

        #endregion // Remove Command

        #region Remove All Commands

        /// <summary>
        /// Removes every listed material. Unlike RemoveSelectedMaterials, it hides the texture
        /// picker only after the user confirms.
        /// </summary>
        void RemoveAllMaterials()
        {
            if (!CanRemoveAllMaterials()) { return; }

            if (UniformMessageBox.ShowConfirmation(Properties.Resources.RemoveAllMaterialsConfirmation, MessageBoxButton.YesNo) == MessageBoxResult.No) { return; }
            ConsolidationContext.IsShowingTexturePicker = false;

            // The newline-joined id list uses the same format as RemoveSelectedMaterials;
            // CanRemoveAllMaterials ensures it is not empty.
            string materialIds = MaterialCollection.Select(i => i.Template.MaterialId).Aggregate((i1, i2) => i1 + "\n" + i2);

            ServerApi?.RemoveMaterialTemplates(materialIds);
        }
        bool CanRemoveAllMaterials()
        {
            return MaterialCollection.Any();
        }

        /// <summary>
        /// Gets the RemoveAllMaterialsCommand.
        /// </summary>
        public GestureCommand RemoveAllMaterialsCommand
        {
            get { return _removeAllMaterialsCommand ?? (_removeAllMaterialsCommand = new GestureCommand(RemoveAllMaterials, CanRemoveAllMaterials, Key.Delete, ModifierKeys.Shift, MouseAction.None)); }
        }

        #endregion // Remove All Commands

        #endregion // Remove Material Template(s) Commands

        #region Save Texture Commands

        #region Save Texture As Command

        /// <summary>
        /// Passes the material id to the server, which opens the save dialog; nothing is done when
        /// ServerApi is null.
        /// </summary>
        public void SaveTextureAs(string materialId)
        {
            ServerApi?.OpenSaveTextureDialog(materialId);
        }

        #endregion // Save Texture As Command

        #endregion // Save Texture Commands

        #region Drag & Drop Commands

        #region Dropped On Materials

        /// <summary>
        /// Copies one dragged workspace template into the selected library group, asking the server
        /// to return conflicts rather than resolve them silently.
        /// </summary>
        private void DropWorkspaceMaterialTemplateOnLibrary(WorkspaceTemplateItem item)
        {
            // A selected workspace application is needed for its pipe name and selected workspace
            // id.
            if (SelectedWorkspaceApplicationItem == null) { return; }

            ServerApi?.AddWorkspaceMaterialsToLibrary(SelectedWorkspaceApplicationItem.ApplicationPipeName, SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId, GetMaterialGroupPath(SelectedGroupItem), new[] {item.Template.MaterialId}, WorkspaceLibraryOption.ReturnConflicts);
        }
        /// <summary>
        /// Same as the single-item drop, but sends every MaterialId in the dragged collection in
        /// one request.
        /// </summary>
        private void DropWorkspaceMaterialTemplateCollectionOnLibrary(WorkspaceTemplateItemCollection collection)
        {
            if (SelectedWorkspaceApplicationItem == null) { return; }

            ServerApi?.AddWorkspaceMaterialsToLibrary(SelectedWorkspaceApplicationItem.ApplicationPipeName, SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId, GetMaterialGroupPath(SelectedGroupItem), collection.Select(i => i.MaterialId), WorkspaceLibraryOption.ReturnConflicts);
        }

        /// <summary>
        /// A drop with a single template is tried first; only when that does not match is the data
        /// tried as a collection.
        /// </summary>
        void DropOnMaterials(DragEventArgs e)
        {
            if (InvokeDrop<WorkspaceTemplateItem>(e.Data, DropWorkspaceMaterialTemplateOnLibrary)) { return; }

            InvokeDrop<WorkspaceTemplateItemCollection>(e.Data, DropWorkspaceMaterialTemplateCollectionOnLibrary);
        }

        /// <summary>
        /// Gets the DropOnMaterialsCommand.
        /// </summary>
        public RelayCommand<DragEventArgs> DropOnMaterialsCommand
        {
            get { return _dropOnMaterialsCommand ?? (_dropOnMaterialsCommand = new RelayCommand<DragEventArgs>(DropOnMaterials, false)); }
        }

        #endregion // Dropped On Materials

        #endregion // Drag & Drop Commands

        #region Sort Order Commands

        void Settings_SortOrderChanged(object sender, EventArgs e)
        {
            GetMaterials();
        }
        /// <summary>
        /// Only stores the new order; Settings_SortOrderChanged calls GetMaterials to reload the
        /// list with it.
        /// </summary>
        private static void ChangeSortOrder(SortOrder order)
        {
            AppSettings.Default.SortOrder = order;
        }
        /// <summary>
        /// Gets the ChangeSortOrderCommand.
        /// </summary>
        public RelayCommand<SortOrder> ChangeSortOrderCommand
        {
            get { return _changeSortOrderCommand ?? (_changeSortOrderCommand = new RelayCommand<SortOrder>(ChangeSortOrder, false)); }
        }

        #endregion // Sort Order Commands

        #region Sort By Commands

        void Settings_SortByChanged(object sender, EventArgs e)
        {
            GetMaterials();
        }
        /// <summary>
        /// Only stores the new sort key; Settings_SortByChanged reloads the materials with it.
        /// </summary>
        private static void ChangeSortBy(SortBy sortBy)
        {
            AppSettings.Default.SortBy = sortBy;
        }
        /// <summary>
        /// Gets the ChangeSortByCommand.
        /// </summary>
        public RelayCommand<SortBy> ChangeSortByCommand
        {
            get { return _changeSortByCommand ?? (_changeSortByCommand = new RelayCommand<SortBy>(ChangeSortBy, false)); }
        }

        #endregion // Sort By Commands

        #region Filters Commands

        void Settings_FiltersChanged(object sender, EventArgs e)
        {
            GetMaterials();
        }

        /// <summary>
        /// Sets or clears one flag in the shared filter mask and then notifies the bound property.
        /// For example, with Solids|VerticalStripes set, passing false for Solids leaves
        /// VerticalStripes.
        /// </summary>
        private void AddRemoveFilter<T>(bool state, FilterBy filter, Expression<Func<T>> propertyExpression)
        {
            if (state)
            {
                AppSettings.Default.Filters |= filter;
            }
            else
            {
                // Masking with the inverted flag clears only that bit and leaves the other filters
                // as they were.
                AppSettings.Default.Filters &= ~filter;
            }

            // The properties below read straight from AppSettings and have no backing field, so
            // the change has to be raised by hand.
            RaisePropertyChanged(propertyExpression);
        }

        /// <summary>
        /// Each filter property below is a view of one bit of AppSettings.Default.Filters, so
        /// setting it edits the shared mask instead of a local field.
        /// </summary>
        public bool IsFilteringSolids
        {
            get { return AppSettings.Default.Filters.HasFlag(FilterBy.Solids); }
            set { AddRemoveFilter(value, FilterBy.Solids, () => IsFilteringSolids); }
        }
        public bool IsFilteringSingleStripes
        {
            get { return AppSettings.Default.Filters.HasFlag(FilterBy.SingleStripes); }
            set { AddRemoveFilter(value, FilterBy.SingleStripes, () => IsFilteringSingleStripes); }
        }
        public bool IsFilteringAlternatingStripes
        {
            get { return AppSettings.Default.Filters.HasFlag(FilterBy.AlternatingStripes); }
            set { AddRemoveFilter(value, FilterBy.AlternatingStripes, () => IsFilteringAlternatingStripes); }
        }
        public bool IsFilteringVerticalStripes
        {
            get { return AppSettings.Default.Filters.HasFlag(FilterBy.VerticalStripes); }
            set { AddRemoveFilter(value, FilterBy.VerticalStripes, () => IsFilteringVerticalStripes); }
        }

        #endregion // Filters Commands
    }
}
