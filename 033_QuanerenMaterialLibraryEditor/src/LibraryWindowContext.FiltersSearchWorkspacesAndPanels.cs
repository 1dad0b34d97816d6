/*
 * Keeps the library window's filter and search settings in AppSettings.Default, and every search
 * change runs GetMaterials again. It also keeps the list of workspace applications and their
 * workspaces, routes dropped templates, template collections and groups to ServerApi, and saves
 * and replays the panel's docking through events the view handles.
 * SelectedWorkspaceApplicationItem is the shared anchor: the workspace template list, the drop
 * texts and every single-workspace server call depend on it and its SelectedWorkspaceItem. Docking
 * must be saved with SavePanelContentDockingState before RestorePanelContentDockingState can
 * replay it.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Editor.Composition;
using Quaneren.MaterialLibrary.Editor.Grouping;
using Quaneren.MaterialLibrary.Editor.Help;
using Quaneren.MaterialLibrary.Editor.LibraryManagement;
using Quaneren.MaterialLibrary.Editor.Properties;
using Quaneren.MaterialLibrary.Editor.Replacement;
using Quaneren.MaterialLibrary.Editor.WorkspaceManagement;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.ThemeEditor.Testing;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Unity;
using ObjectExtensions = Quaneren.Core.ObjectExtensions;

namespace Quaneren.MaterialLibrary.Editor
{
    public partial class LibraryWindowContext : ObservableObject, IPanelContentHost, IScrollIntoViewDataContext
    {
        /// <summary>
        /// The flag is stored in the shared AppSettings.Default.Filters bitmask, so it persists
        /// with the settings and shares one value with the other IsFiltering properties.
        /// </summary>
        public bool IsFilteringPlaids
        {
            get => AppSettings.Default.Filters.HasFlag(FilterBy.Plaids);
            set => AddRemoveFilter(value, FilterBy.Plaids, () => IsFilteringPlaids);
        }

        /// <summary>
        /// Resets the whole mask at once, so each of the five filter properties that read from it
        /// must raise a change; otherwise bound toggles would keep showing their old state.
        /// </summary>
        private void ClearFilters()
        {
            AppSettings.Default.Filters = FilterBy.None;
            RaisePropertyChanged(() => IsFilteringSolids);
            RaisePropertyChanged(() => IsFilteringSingleStripes);
            RaisePropertyChanged(() => IsFilteringAlternatingStripes);
            RaisePropertyChanged(() => IsFilteringVerticalStripes);
            RaisePropertyChanged(() => IsFilteringPlaids);
        }

        /// <summary>
        /// Enabled while any bit of the filter mask is set.
        /// </summary>
        private static bool CanClearFilters() => (int) AppSettings.Default.Filters != 0;

        /// <summary>
        /// Created on first access and cached in the field, so bindings always get the same command
        /// instance.
        /// </summary>
        public RelayCommand ClearFiltersCommand => _clearFiltersCommand ?? (_clearFiltersCommand = new RelayCommand(ClearFilters, CanClearFilters));

        public string SearchString
        {
            get => _searchString;
            // Every assignment, even of the same text, refreshes the clear command and runs the
            // material query again.
            set
            {
                Set(() => SearchString, ref _searchString, value);
                // CanClearSearch reads SearchString, so the command must re-check whether it can
                // run after each change.
                ClearSearchCommand.RaiseCanExecuteChanged();
                GetMaterials();
            }
        }

        /// <summary>
        /// Whitespace-only text counts as no search, so clearing it stays disabled.
        /// </summary>
        public bool HasSearchString => !string.IsNullOrWhiteSpace(SearchString);

        public IEnumerable<string> SearchFieldLabels => _searchFieldMap.Keys;

        public string SelectedSearchField
        {
            // Finds the label by its value in _searchFieldMap. If no entry matches the stored
            // setting, FirstOrDefault yields a default pair and the label is null.
            get => _searchFieldMap.FirstOrDefault(p => p.Value == AppSettings.Default.SearchFields).Key;
            set
            {
                // Stores the mapped field value rather than the label, then queries again; no
                // property change is raised here.
                AppSettings.Default.SearchFields = _searchFieldMap[value];
                GetMaterials();
            }
        }

        private void ClearSearch() => SearchString = "";

        private bool CanClearSearch() => HasSearchString;

        public RelayCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new RelayCommand(ClearSearch, CanClearSearch));

        public bool IsSearchingSubgroups
        {
            get => AppSettings.Default.SearchSubgroups;
            // Persisted in the settings and applied at once by querying again.
            set
            {
                AppSettings.Default.SearchSubgroups = value;
                GetMaterials();
            }
        }

        public IEnumerable<string> SearchGroups => _searchGroups.Keys;

        public string SelectedSearchGroup
        {
            // Finds the label by its group value, the same way as SelectedSearchField.
            get => _searchGroups.FirstOrDefault(p => p.Value == AppSettings.Default.SelectedSearchGroup).Key;
            set
            {
                AppSettings.Default.SelectedSearchGroup = _searchGroups[value];
                // IsSearchingSubgroupsEnabled depends on the selected group, so it is notified
                // before the new query runs.
                RaisePropertyChanged(() => IsSearchingSubgroupsEnabled);
                GetMaterials();
            }
        }

        /// <summary>
        /// Subgroup search can only be toggled while the Current group is selected.
        /// </summary>
        public bool IsSearchingSubgroupsEnabled => AppSettings.Default.SelectedSearchGroup == SearchGroup.Current;

        public bool HasWorkspaceApplicationItems => WorkspaceApplicationItems.Any();

        public WorkspaceApplicationItem SelectedWorkspaceApplicationItem
        {
            get => _selectedWorkspaceApplicationItem;
            // Selecting an application with a selected workspace asks ServerApi for that
            // workspace's templates. Nothing is requested for a null application, a null workspace
            // or a missing ServerApi.
            set
            {
                Set(() => SelectedWorkspaceApplicationItem, ref _selectedWorkspaceApplicationItem, value);
                if (_selectedWorkspaceApplicationItem?.SelectedWorkspaceItem != null)
                    ServerApi?.GetWorkspaceTemplates(_selectedWorkspaceApplicationItem.ApplicationPipeName, _selectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId);
                // Both drop texts derive from the selection, so both are refreshed on every
                // change.
                RaisePropertyChanged(() => DropOnAllWorkspaceDescription);
                RaisePropertyChanged(() => DropOnSelectedWorkspaceDescription);
            }
        }

        /// <summary>
        /// Falls back to the generic resource text while no application is selected.
        /// </summary>
        public string DropOnAllWorkspaceDescription => _selectedWorkspaceApplicationItem == null
            ? Resources.DropHereToAddToAllWorkspaces
            : _selectedWorkspaceApplicationItem.DropDescription;

        /// <summary>
        /// Falls back to the generic text when no application or no workspace is selected.
        /// </summary>
        public string DropOnSelectedWorkspaceDescription => _selectedWorkspaceApplicationItem?.SelectedWorkspaceItem == null
            ? Resources.DropHereToAddToSelectedWorkspace
            : _selectedWorkspaceApplicationItem.SelectedWorkspaceItem.DropDescription;

        /// <summary>
        /// Runs when any application switches workspace, but only acts for the selected application
        /// and only when a workspace is now selected.
        /// </summary>
        private void WorkspaceApplicationItem_SelectedWorkspaceItemChanged(object sender, EventArgs e)
        {
            var applicationItem = (WorkspaceApplicationItem) sender;
            if (!ObjectExtensions.References(applicationItem, SelectedWorkspaceApplicationItem) || applicationItem.SelectedWorkspaceItem == null)
                return;

            // Clears the selection of the previous workspace's materials and the consolidation
            // items before loading the new workspace, so selections from the old list don't carry
            // over.
            if (WorkspaceMaterialCollection.Any(i => i.IsSelected))
            {
                WorkspaceMaterialCollection.ForEach(i => i.IsSelected = false);
                ConsolidationContext.ClearItems();
            }

            ServerApi?.GetWorkspaceTemplates(applicationItem.ApplicationPipeName, applicationItem.SelectedWorkspaceItem.WorkspaceId);
            RaisePropertyChanged(() => DropOnSelectedWorkspaceDescription);
        }

        /// <summary>
        /// Builds an application entry holding the single workspace described by data. The handler
        /// is attached before the first workspace is selected. That item is not yet the selected
        /// application, so if selecting fires the event, the handler returns at once without
        /// fetching.
        /// </summary>
        private void AddWorkspaceApplication(WorkspaceData data)
        {
            var applicationItem = new WorkspaceApplicationItem(data.ApplicationName, data.PipeName, data.DropOnAllDescription);
            applicationItem.WorkspaceItems.Add(new WorkspaceItem(data.WorkspaceId, data.WorkspaceName, data.DropOnSelectedDescription));
            applicationItem.SelectedWorkspaceItemChanged += WorkspaceApplicationItem_SelectedWorkspaceItemChanged;
            applicationItem.SelectedWorkspaceItem = applicationItem.WorkspaceItems.First();
            WorkspaceApplicationItems.Add(applicationItem);
            RaisePropertyChanged(() => HasWorkspaceApplicationItems);
        }

        /// <summary>
        /// Records the index and selection state before removal. If the removed workspace was
        /// selected, the selection moves to the item that slid into its index, else to the one
        /// before it. With [A,B,C] and B selected, removing B selects C; removing a selected C
        /// selects B; removing the only item leaves null, since ElementAtOrDefault returns null for
        /// index -1.
        /// </summary>
        private static void RemoveWorkspace(WorkspaceApplicationItem applicationItem, WorkspaceItem workspaceItem)
        {
            var index = applicationItem.WorkspaceItems.IndexOf(workspaceItem);
            var isSelected = ObjectExtensions.References(applicationItem.SelectedWorkspaceItem, workspaceItem);
            applicationItem.WorkspaceItems.Remove(workspaceItem);
            if (!isSelected)
                return;

            applicationItem.SelectedWorkspaceItem = applicationItem.WorkspaceItems.ElementAtOrDefault(index) ??
                                                    applicationItem.WorkspaceItems.ElementAtOrDefault(index - 1);
        }

        /// <summary>
        /// Detaches the handler first so the removed item can no longer call back. It then cleans
        /// up and removes the entry, and picks a neighbour the same way as RemoveWorkspace.
        /// Assigning through the property setter also fetches templates and refreshes the drop
        /// texts.
        /// </summary>
        private void RemoveWorkspaceApplication(WorkspaceApplicationItem item)
        {
            item.SelectedWorkspaceItemChanged -= WorkspaceApplicationItem_SelectedWorkspaceItemChanged;
            var index = WorkspaceApplicationItems.IndexOf(item);
            var isSelected = ObjectExtensions.References(SelectedWorkspaceApplicationItem, item);
            item.Cleanup();
            WorkspaceApplicationItems.Remove(item);
            RaisePropertyChanged(() => HasWorkspaceApplicationItems);
            if (!isSelected)
                return;

            SelectedWorkspaceApplicationItem = WorkspaceApplicationItems.ElementAtOrDefault(index) ??
                                               WorkspaceApplicationItems.ElementAtOrDefault(index - 1);
        }

        private WorkspaceTemplateItem MakeWorkspaceMaterialTemplateItem(MaterialTemplate template, byte[] imageBytes)
        {
            // Every workspace template item reports selection changes to the same
            // TemplateItemBase_IsSelectedChanged handler as the other template items.
            var item = new WorkspaceTemplateItem(this, template, TemplateItemFlags.AllowChangingId, imageBytes);
            item.IsSelectedChanged += TemplateItemBase_IsSelectedChanged;
            return item;
        }

        private void ClearWorkspaceMaterialTemplateCollection()
        {
            // Each item goes through CleanupMaterialItem before the collection is emptied.
            WorkspaceMaterialCollection.ForEach(CleanupMaterialItem);
            WorkspaceMaterialCollection.Clear();
        }

        /// <summary>
        /// Replaces the whole workspace list with one item per template, in the order given.
        /// </summary>
        private void BuildWorkspaceMaterialTemplateItems(
            IEnumerable<MaterialTemplate> templates,
            ReadOnlyDictionary<string, byte[]> textureStrips)
        {
            ClearWorkspaceMaterialTemplateCollection();
            foreach (var template in templates)
            {
                // Texture bytes are looked up by MaterialId; a null dictionary or a missing key
                // gives the item a null image.
                var imageBytes = textureStrips != null && textureStrips.TryGetValue(template.MaterialId, out var bytes)
                    ? bytes
                    : null;

                WorkspaceMaterialCollection.Add(MakeWorkspaceMaterialTemplateItem(template, imageBytes));
            }

            // The drop hint depends on the item count, so it is refreshed after rebuilding.
            RaisePropertyChanged(() => WorkspaceDropHereVisibility);
        }

        /// <summary>
        /// Only sends a removal request to the server for the selected workspace; the local
        /// collection is not changed here.
        /// </summary>
        public void RemoveMaterialFromWorkspace(WorkspaceTemplateItem item)
        {
            if (SelectedWorkspaceApplicationItem?.SelectedWorkspaceItem == null)
                return;

            ServerApi?.RemoveTemplateFromWorkspace(
                SelectedWorkspaceApplicationItem.ApplicationPipeName,
                SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId,
                item.MaterialId);
        }

        /// <summary>
        /// True only if the item belongs to the current list and at least one other item would
        /// remain; with a count of 1 it is false.
        /// </summary>
        public bool CanRemoveMaterialFromWorkspace(WorkspaceTemplateItem item) =>
            WorkspaceMaterialCollection.Contains(item) && WorkspaceMaterialCollection.Count > 1;

        /// <summary>
        /// Matches the drag data by the exact type T. It returns true once that format is present,
        /// even with a null action, so callers stop trying other formats.
        /// </summary>
        private static bool InvokeDrop<T>(IDataObject dataObject, Action<T> action)
        {
            var type = typeof(T);
            if (!dataObject.GetDataPresent(type))
                return false;

            var item = (T) dataObject.GetData(type);
            action?.Invoke(item);
            return true;
        }

        /// <summary>
        /// Does nothing for a template whose workspace copy with the same MaterialId is equal. A
        /// differing copy shows the comparison dialog; cancelling or returning no templates aborts,
        /// otherwise the library template is sent.
        /// </summary>
        private void DropMaterialTemplateOnWorkspace(LibraryTemplateItem item)
        {
            if (SelectedWorkspaceApplicationItem?.SelectedWorkspaceItem == null)
                return;

            var existing = GetMatchingWorkspaceTemplateItem(item);
            if (existing != null)
            {
                if (item.Template.Equals(existing.Template))
                    return;

                var comparison = new[] {new WorkspaceMaterialComparisonItem(item.Template, existing.Template)};
                var result = WorkspaceMaterialComparisonDialog.ShowDialog(comparison.ToList());
                if (result.IsCanceled || result.Templates.Count == 0)
                    return;
            }

            ServerApi?.AddTemplatesToWorkspace(
                SelectedWorkspaceApplicationItem.ApplicationPipeName,
                SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId,
                new[] {item.Template});
        }

        /// <summary>
        /// Matches by ordinal, case-sensitive MaterialId and returns the first hit or null.
        /// </summary>
        private WorkspaceTemplateItem GetMatchingWorkspaceTemplateItem(TemplateItemBase item) =>
            WorkspaceMaterialCollection.FirstOrDefault(i => string.CompareOrdinal(i.Template.MaterialId, item.Template.MaterialId) == 0);

        private void DropMaterialTemplateCollectionOnWorkspace(LibraryTemplateItemCollection collection)
        {
            if (SelectedWorkspaceApplicationItem?.SelectedWorkspaceItem == null)
                return;

            // Pairs each library template with the workspace template of the same id, or null
            // where the workspace has none.
            var comparisons = collection.Select(i => new WorkspaceMaterialComparisonItem(i.Template, GetMatchingWorkspaceTemplateItem(i)?.Template)).ToList();
            var conflicts = comparisons.Where(i => i.IsConflicting).ToList();
            var templates = comparisons.Where(i => i.IsOther).Select(i => i.LibraryTemplate).ToList();
            // Only conflicting pairs go to the dialog, and its chosen templates are added to the
            // batch. Cancelling aborts the whole drop, including the templates that did not
            // conflict.
            if (conflicts.Any())
            {
                var result = WorkspaceMaterialComparisonDialog.ShowDialog(conflicts);
                if (result.IsCanceled)
                    return;

                templates.AddRange(result.Templates);
            }

            // Sends nothing when no template is left, and otherwise one batched request.
            if (templates.Count == 0)
                return;

            ServerApi?.AddTemplatesToWorkspace(
                SelectedWorkspaceApplicationItem.ApplicationPipeName,
                SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId,
                templates);
        }

        private void DropMaterialGroupOnWorkspace(MaterialGroupItem item)
        {
            if (SelectedWorkspaceApplicationItem?.SelectedWorkspaceItem == null)
                return;

            // A group is sent as the path from GetMaterialGroupPath rather than as its templates.
            ServerApi?.AddGroupToWorkspace(
                SelectedWorkspaceApplicationItem.ApplicationPipeName,
                SelectedWorkspaceApplicationItem.SelectedWorkspaceItem.WorkspaceId,
                GetMaterialGroupPath(item));
        }

        /// <summary>
        /// Tries the formats in a fixed order: single template, then collection, then group. The
        /// first one present handles the drop.
        /// </summary>
        private void DropOnWorkspace(DragEventArgs e)
        {
            if (InvokeDrop<LibraryTemplateItem>(e.Data, DropMaterialTemplateOnWorkspace))
                return;

            if (InvokeDrop<LibraryTemplateItemCollection>(e.Data, DropMaterialTemplateCollectionOnWorkspace))
                return;

            InvokeDrop<MaterialGroupItem>(e.Data, DropMaterialGroupOnWorkspace);
        }

        public RelayCommand<DragEventArgs> DropOnWorkspaceCommand =>
            _dropOnWorkspaceCommand ?? (_dropOnWorkspaceCommand = new RelayCommand<DragEventArgs>(DropOnWorkspace));

        /// <summary>
        /// Needs only a selected application, not a selected workspace. It sends the template to
        /// each of that application's workspaces, with no conflict check.
        /// </summary>
        private void DropMaterialTemplateOnAllWorkspaces(LibraryTemplateItem item)
        {
            if (SelectedWorkspaceApplicationItem == null)
                return;

            foreach (var workspace in SelectedWorkspaceApplicationItem.WorkspaceItems)
            {
                ServerApi?.AddTemplatesToWorkspace(
                    SelectedWorkspaceApplicationItem.ApplicationPipeName,
                    workspace.WorkspaceId,
                    new[] {item.Template});
            }
        }

        /// <summary>
        /// Sends one request per template per workspace, so 3 workspaces and 4 templates make 12
        /// calls.
        /// </summary>
        private void DropMaterialTemplateCollectionOnAllWorkspaces(LibraryTemplateItemCollection collection)
        {
            if (SelectedWorkspaceApplicationItem == null)
                return;

            foreach (var workspace in SelectedWorkspaceApplicationItem.WorkspaceItems)
            {
                foreach (var template in collection)
                {
                    ServerApi?.AddTemplatesToWorkspace(
                        SelectedWorkspaceApplicationItem.ApplicationPipeName,
                        workspace.WorkspaceId,
                        new[] {template.Template});
                }
            }
        }

        private void DropMaterialGroupOnAllWorkspaces(MaterialGroupItem item)
        {
            if (SelectedWorkspaceApplicationItem == null)
                return;

            // The path is computed once and reused for every workspace.
            var path = GetMaterialGroupPath(item);
            foreach (var workspace in SelectedWorkspaceApplicationItem.WorkspaceItems)
            {
                ServerApi?.AddGroupToWorkspace(
                    SelectedWorkspaceApplicationItem.ApplicationPipeName,
                    workspace.WorkspaceId,
                    path);
            }
        }

        /// <summary>
        /// Uses the same format order as DropOnWorkspace, but routes to the all-workspaces
        /// handlers.
        /// </summary>
        private void DropOnAllWorkspaces(DragEventArgs e)
        {
            if (InvokeDrop<LibraryTemplateItem>(e.Data, DropMaterialTemplateOnAllWorkspaces))
                return;

            if (InvokeDrop<LibraryTemplateItemCollection>(e.Data, DropMaterialTemplateCollectionOnAllWorkspaces))
                return;

            InvokeDrop<MaterialGroupItem>(e.Data, DropMaterialGroupOnAllWorkspaces);
        }

        public RelayCommand<DragEventArgs> DropOnAllWorkspacesCommand =>
            _dropOnAllWorkspacesCommand ?? (_dropOnAllWorkspacesCommand = new RelayCommand<DragEventArgs>(DropOnAllWorkspaces));

        /// <summary>
        /// Hides the drop hint once the list holds 5 or more items: 4 items shows it, 5 collapses
        /// it.
        /// </summary>
        public Visibility WorkspaceDropHereVisibility => WorkspaceMaterialCollection.Count >= 5 ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Resolved from the application container on first access and cached.
        /// </summary>
        public Help.Help Help => _help ?? (_help = ApplicationContainer.Default.Resolve<Help.Help>());

        public event EventHandler CloseRequested;
        /// <summary>
        /// The view decides how to close; with no subscriber nothing happens.
        /// </summary>
        private void Exit() => CloseRequested?.Invoke(this, EventArgs.Empty);

        public RelayCommand ExitCommand => _exitCommand ?? (_exitCommand = new RelayCommand(Exit));

        private static void ShowThemeTestWindow() => ControlDialog.ShowDialog(null);

        public RelayCommand ShowThemeTestWindowCommand => _showThemeTestWindowCommand ?? (_showThemeTestWindowCommand = new RelayCommand(ShowThemeTestWindow));

        public event EventHandler<PanelContentTypeEventArgs> PanelContentActivationRequested;
        /// <summary>
        /// Passes the requested content type on to the view through the event.
        /// </summary>
        public void ActivatePanelContent(object type) => PanelContentActivationRequested?.Invoke(this, new PanelContentTypeEventArgs(type));

        public event EventHandler<PanelContentDockingStateEventArgs> PanelContentDockingStateRequested;

        /// <summary>
        /// Lets the view fill a shared args object, then stores its state and side after all
        /// handlers have run. With no subscriber the stored values are left unchanged.
        /// </summary>
        public void SavePanelContentDockingState()
        {
            var handler = PanelContentDockingStateRequested;
            if (handler == null)
                return;

            var e = new PanelContentDockingStateEventArgs();
            handler(this, e);
            _panelContentDockingState = e.State;
            _panelContentDockingSide = e.Side;
        }

        /// <summary>
        /// Replays the last saved state on the saved side. Without a prior save it uses the fields'
        /// initial values, and a state outside the three handled cases throws.
        /// </summary>
        public void RestorePanelContentDockingState()
        {
            switch (_panelContentDockingState)
            {
                case PanelContentDockingState.Docked:
                    DockPanelContent(_panelContentDockingSide);
                    break;
                case PanelContentDockingState.Hiding:
                    HidePanelContent(_panelContentDockingSide);
                    break;
                case PanelContentDockingState.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public event EventHandler<EventArgs<Dock>> PanelContentDockRequested;
        /// <summary>
        /// The overload without a side uses the side stored by the last save.
        /// </summary>
        public void DockPanelContent() => PanelContentDockRequested?.Invoke(this, new EventArgs<Dock>(_panelContentDockingSide));
        public void DockPanelContent(Dock side) => PanelContentDockRequested?.Invoke(this, new EventArgs<Dock>(side));

        public event EventHandler<EventArgs<Dock>> PanelContentHideRequested;
        /// <summary>
        /// Like DockPanelContent, this relies on the view handling the event; the parameterless
        /// form reuses the saved side.
        /// </summary>
        public void HidePanelContent() => PanelContentHideRequested?.Invoke(this, new EventArgs<Dock>(_panelContentDockingSide));
        public void HidePanelContent(Dock side) => PanelContentHideRequested?.Invoke(this, new EventArgs<Dock>(side));
    }
}
