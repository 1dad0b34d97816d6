/*
 * Backs the pattern editor's part browser panel, listing part templates from the shared part
 * library and letting the user attach one to the elements selected in the editor. Editor events
 * flow in: an added part updates the recent-parts list, and a selection change re-evaluates the
 * attach command. Recent parts and search history both live in the editor settings, so they
 * persist outside this object. A search or a group change throws away the cached item collection
 * and its filtered view, and raises property changes so that bindings rebuild them lazily with the
 * current search state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities.Parts;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Part
{
    [Obfuscation(Exclude = true)]
    public class PartBrowser : ObservableObject
    {
        private readonly IEditingSource _editingSource;

        /// <summary>
        /// Throws ArgumentNullException when no editing source is given, because every command and
        /// setting here is reached through it.
        /// </summary>
        public PartBrowser(IEditingSource editingSource)
        {
            if (editingSource == null) throw new ArgumentNullException("editingSource");
            _editingSource = editingSource;

            // These handlers are subscribed here and never removed, so the editor view keeps this
            // browser reachable for as long as the view lives.
            _editingSource.EditorView.SelectedChanged += EditorView_SelectedChanged;
            _editingSource.EditorView.PartAdded += EditorView_PartAdded;

            // Starts on the library root, marked selected and expanded, so the group tree opens
            // showing the top level.
            _selectedGroup = LibraryManager.Default.Library.Root;
            _selectedGroup.IsSelected = true;
            _selectedGroup.IsExpanded = true;

            BuildRecentHistory();
        }

        /// <summary>
        /// Casts the source's pattern editor settings to EditorSettings, where the recent-parts and
        /// search-history state is stored.
        /// </summary>
        public EditorSettings Settings
        {
            get
            {
                return (EditorSettings)_editingSource.SettingsSource.PatternEditorSettings;
            }
        }

        /// <summary>
        /// Makes room for one more entry by trimming from the end, then puts the added part at the
        /// front, so index 0 is always the newest. For example, with 10 entries and a maximum of
        /// 10, toRemove is 1, so the last entry is dropped.
        /// </summary>
        private void EditorView_PartAdded(object sender, EventArgs<PartTemplate> e)
        {
            var toRemove = RecentHistory.Count + 1 - MaximumRecentHistory;
            if (toRemove > 0)
            {
                for (var i = 0; i < toRemove; i++)
                {
                    RecentHistory.Remove(RecentHistory.Last());
                }
            }

            // The part is inserted only when no existing entry's template References the added
            // one, which keeps the list free of repeats.
            if (!RecentHistory.Any(i => i.Template.References(e.Value)))
            {
                RecentHistory.Insert(0, PartBrowserItem.TryMake(e.Value.UniqueId));
            }

            // Saves the list as newline-joined unique ids, newest first, which is the form
            // BuildRecentHistory splits back apart.
            Settings.RecentPartsHistory = RecentHistory.Select(t => t.Template.UniqueId).Aggregate((s1, s2) => $"{s1}\n{s2}");
        }

        /// <summary>
        /// CanAttachPartToSelectedElements depends on the editor selection, so bound controls have
        /// to be told to query it again.
        /// </summary>
        private void EditorView_SelectedChanged(object sender, EventArgs e)
        {
            AttachPartToSelectedElementsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Loads the newline-separated ids saved by EditorView_PartAdded, keeping their order; an
        /// empty or whitespace setting leaves the list empty.
        /// </summary>
        private void BuildRecentHistory()
        {
            var settings = (EditorSettings)_editingSource.SettingsSource.PatternEditorSettings;
            if (string.IsNullOrWhiteSpace(settings.RecentPartsHistory)) return;
            var parts = settings.RecentPartsHistory.Split(new[] { '\n' });

            if (parts.Length == 0)
            {
                RecentHistory.Clear();
                return;
            }

            // Ids that no longer resolve to a library member come back from TryMake as null and
            // are skipped.
            foreach (var item in parts.Select(PartBrowserItem.TryMake).Where(item => item != null))
            {
                RecentHistory.Add(item);
            }
        }

        public int MaximumRecentHistory
        {
            get { return Settings.MaximumRecentPartsHistory; }
            set { Settings.MaximumRecentPartsHistory = value; }
        }

        private readonly ObservableCollection<PartBrowserItem> _recentHistory =
            new ObservableCollection<PartBrowserItem>();

        public ObservableCollection<PartBrowserItem> RecentHistory
        {
            get { return _recentHistory; }
        }

        /// <summary>
        /// Clears the in-memory list and also stores an empty string in settings, so the cleared
        /// state survives a reload.
        /// </summary>
        private void ClearRecentHistory()
        {
            RecentHistory.Clear();
            ClearRecentHistoryCommand.RaiseCanExecuteChanged();
            Settings.RecentPartsHistory = "";
        }

        private bool CanClearRecentHistory()
        {
            return RecentHistory.Count > 0;
        }

        private RelayCommand _clearRecentHistoryCommand;

        /// <summary>
        /// Each command is created on first access and then reused, so bindings always see the same
        /// instance.
        /// </summary>
        public RelayCommand ClearRecentHistoryCommand
        {
            get
            {
                return _clearRecentHistoryCommand ??
                       (_clearRecentHistoryCommand =
                           new RelayCommand(ClearRecentHistory, CanClearRecentHistory));
            }
        }

        /// <summary>
        /// Starts with every search field enabled.
        /// </summary>
        private PartBrowserSearchFilters _searchFilters = PartBrowserSearchFilters.All;

        public PartBrowserSearchFilters SearchFilters
        {
            get { return _searchFilters; }
            set
            {
                Set(() => SearchFilters, ref _searchFilters, value);
            }
        }

        /// <summary>
        /// Toggles one flag bit. For example, when All is set and PartNumber is passed, the result
        /// is All with PartNumber cleared; passing PartNumber again sets it back.
        /// </summary>
        private void ToggleSearchFilters(PartBrowserSearchFilters filter)
        {
            if (SearchFilters.HasFlag(filter))
            {
                SearchFilters &= ~filter;
                return;
            }
            SearchFilters |= filter;
        }

        private RelayCommand<PartBrowserSearchFilters> _toggleSearchFilterCommand;

        public RelayCommand<PartBrowserSearchFilters> ToggleSearchFilterCommand
        {
            get
            {
                return _toggleSearchFilterCommand ??
                       (_toggleSearchFilterCommand =
                           new RelayCommand<PartBrowserSearchFilters>(ToggleSearchFilters));
            }
        }

        public int MaximumSearchHistory
        {
            get { return Settings.MaximumSearchPartsHistory; }
            set { Settings.MaximumSearchPartsHistory = value; }
        }

        /// <summary>
        /// The history collection belongs to the editor settings, so edits made here change the
        /// stored settings directly.
        /// </summary>
        public ObservableCollection<PartBrowserSearchHistoryPreset> SearchHistory
        {
            get { return ((EditorSettings)_editingSource.SettingsSource.PatternEditorSettings).SearchPartsHistory; }
        }

        private PartBrowserSearchHistoryPreset _selectedSearchHistoryPreset;

        public PartBrowserSearchHistoryPreset SelectedSearchHistoryPreset
        {
            get { return _selectedSearchHistoryPreset; }
            // Stores the choice first, then acts on it. Choosing null clears the search. Choosing
            // a preset copies its text and filters into the search state and runs Search right
            // away.
            set
            {
                Set(() => SelectedSearchHistoryPreset, ref _selectedSearchHistoryPreset, value);

                if (value == null)
                {
                    ClearSearch();
                }
                else
                {
                    SearchString = value.Text;
                    SearchFilters = value.Filters;
                    Search();
                }
            }
        }

        /// <summary>
        /// Empties the search history held in settings.
        /// </summary>
        private void ClearSearchHistory()
        {
            SearchHistory.Clear();
            ClearSearchCommand.RaiseCanExecuteChanged();
        }

        private bool CanClearSearchHistory()
        {
            return SearchHistory.Count > 0;
        }

        private RelayCommand _clearSearchHistoryCommand;

        public RelayCommand ClearSearchHistoryCommand
        {
            get
            {
                return _clearSearchHistoryCommand ??
                       (_clearSearchHistoryCommand =
                           new RelayCommand(ClearSearchHistory, CanClearSearchHistory));
            }
        }

        private string _searchString;

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                Set(() => SearchString, ref _searchString, value);
                // CanSearch depends on the search text, so the search command's enabled state is
                // refreshed on every change.
                SearchCommand.RaiseCanExecuteChanged();
            }
        }

        public bool HasSearchString
        {
            get { return !string.IsNullOrWhiteSpace(SearchString); }
        }

        /// <summary>
        /// Runs a search when Return is pressed, provided the search text is not blank.
        /// </summary>
        private void SearchStringKeyDown(KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;
            if (e.Key != Key.Return) return;
            if (!CanSearch()) return;
            Search();
        }

        private RelayCommand<KeyEventArgs> _searchStringKeyDownCommand;

        public RelayCommand<KeyEventArgs> SearchStringKeyDownCommand
        {
            get
            {
                return _searchStringKeyDownCommand ??
                       (_searchStringKeyDownCommand = new RelayCommand<KeyEventArgs>(SearchStringKeyDown));
            }
        }

        private bool _isSearching;

        /// <summary>
        /// Raises CanExecuteChanged on the search and clear commands, so anything bound to them
        /// re-checks its state after this flag changes.
        /// </summary>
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

        /// <summary>
        /// Turns on search mode and rebuilds the collection and its filtered view. The search is
        /// recorded in history only when the filtered view is not empty.
        /// </summary>
        private void Search()
        {
            IsSearching = true;
            InvalidatePartCollection();
            var collectionView = PartCollectionView;
            if (collectionView != null)
            {
                if (!collectionView.IsEmpty)
                {
                    // A preset with the same text, compared ignoring case in the current culture,
                    // already counts as recorded even when its filters differ.
                    if (!SearchHistory.Any(p => string.Equals(p.Text, _searchString, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        // make room
                        var toRemove = SearchHistory.Count + 1 - MaximumSearchHistory;
                        // Here the oldest entries sit at index 0, unlike the recent-parts list.
                        // For example, with 5 presets and a maximum of 5, one is removed from the
                        // front before the new one is appended.
                        if (toRemove > 0)
                        {
                            for (var i = 0; i < toRemove; i++)
                            {
                                SearchHistory.RemoveAt(0);
                            }
                        }
                        SearchHistory.Add(new PartBrowserSearchHistoryPreset(_searchString, _searchFilters));
                    }
                }
            }
        }

        private bool CanSearch()
        {
            return HasSearchString;
        }

        private RelayCommand _searchCommand;

        public RelayCommand SearchCommand
        {
            get { return _searchCommand ?? (_searchCommand = new RelayCommand(Search, CanSearch)); }
        }

        /// <summary>
        /// Turns search mode off first, so the filter lets every item through. It then resets the
        /// text and filters and rebuilds the collection.
        /// </summary>
        private void ClearSearch()
        {
            IsSearching = false;
            SearchString = "";
            SearchFilters = PartBrowserSearchFilters.All;
            InvalidatePartCollection();
        }

        private bool CanClearSearch()
        {
            return !string.IsNullOrWhiteSpace(_searchString);
        }

        private RelayCommand _clearSearchCommand;

        public RelayCommand ClearSearchCommand
        {
            get { return _clearSearchCommand ?? (_clearSearchCommand = new RelayCommand(ClearSearch, CanClearSearch)); }
        }

        /// <summary>
        /// Exposes the library root as the single top-level node of the group tree.
        /// </summary>
        public IEnumerable<PartGroup> Groups
        {
            get
            {
                return new[] { LibraryManager.Default.Library.Root };
            }
        }

        private PartGroup _selectedGroup;

        public PartGroup SelectedGroup
        {
            get { return _selectedGroup ?? (_selectedGroup = LibraryManager.Default.Library.Root); }
            set
            {
                Set(() => SelectedGroup, ref _selectedGroup, value);
                // Changing the group rebuilds the list, because the items shown depend on
                // SelectedGroup.
                InvalidatePartCollection();
            }
        }

        /// <summary>
        /// Outside search mode, or when the text is blank, every item passes. Otherwise an item
        /// passes when any enabled field contains the lower-cased search text. For example, with
        /// the Cost filter on, a cost of 12.5 is formatted as "12.5", which matches the search
        /// "12".
        /// </summary>
        private bool PartCollectionViewFilterCallback(object i)
        {
            if (!IsSearching) return true;
            if (!HasSearchString) return true;

            var template = ((PartBrowserItem)i).Template;
            var keywords = SearchString.ToLower();

            if (!_searchFilters.HasFlag(PartBrowserSearchFilters.PartNumber) ||
                !template.UniqueId.ToLower().Contains(keywords))
            {
                if (!_searchFilters.HasFlag(PartBrowserSearchFilters.Description) ||
                    !template.Description.ToLower().Contains(keywords))
                {
                    if (!_searchFilters.HasFlag(PartBrowserSearchFilters.Cost) ||
                        !template.Cost.ToString(System.Globalization.CultureInfo.InvariantCulture).ToLower()
                            .Contains(keywords))
                    {
                        if (!_searchFilters.HasFlag(PartBrowserSearchFilters.Vendor) ||
                            !template.Vendor.ToLower().Contains(keywords))
                        {
                            if (!_searchFilters.HasFlag(PartBrowserSearchFilters.VendorStockNumber) ||
                                !template.VendorStockNumber.ToLower().Contains(keywords))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the WPF default view of the current PartCollection and installs the search filter
        /// when that view supports filtering. It returns null when there is no collection.
        /// </summary>
        private ICollectionView GetPartCollectionView()
        {
            if (PartCollection == null) return null;
            var viewSource = CollectionViewSource.GetDefaultView(PartCollection);
            if (viewSource.CanFilter)
            {
                viewSource.Filter = PartCollectionViewFilterCallback;
            }
            return viewSource;
        }

        private ICollectionView _partCollectionView;

        public ICollectionView PartCollectionView
        {
            get { return _partCollectionView ?? (_partCollectionView = GetPartCollectionView()); }
        }

        /// <summary>
        /// Both caches are cleared together so the view is never left pointing at an old
        /// collection. The change notifications then make bindings call the getters, which rebuild
        /// both.
        /// </summary>
        private void InvalidatePartCollection()
        {
            _partCollection = null;
            _partCollectionView = null;

            RaisePropertyChanged(() => PartCollection);
            RaisePropertyChanged(() => PartCollectionView);
        }

        private static PartBrowserItem MakePartBrowserItem(PartGroupMember member)
        {
            return new PartBrowserItem(member.Group, member.Template);
        }

        private static PartBrowserItem MakePartBrowserItem(PartGroup group, PartTemplate template)
        {
            return new PartBrowserItem(group, template);
        }

        /// <summary>
        /// During an active search, items come from GetAllGroupMembers of the selected group, each
        /// with its own group's icon. Otherwise only the selected group's direct Parts are listed,
        /// with that group's icon.
        /// </summary>
        private IEnumerable<PartBrowserItem> GetPartCollection()
        {
            if (IsSearching && HasSearchString)
            {
                return new PartBrowserItemCollection(SelectedGroup.GetAllGroupMembers().Select(MakePartBrowserItem));
            }
            
            return new PartBrowserItemCollection(SelectedGroup.Parts.Select(t => MakePartBrowserItem(SelectedGroup, t)));
        }

        private PartBrowserItemCollection _partCollection;

        public PartBrowserItemCollection PartCollection
        {
            get
            {
                // Built lazily and cached until InvalidatePartCollection clears it.
                return _partCollection ??
                       (_partCollection =
                           new PartBrowserItemCollection(GetPartCollection()));
            }
        }

        private void AttachPartToSelectedElements(PartTemplate template)
        {
            _editingSource.EditorView.AddPart(template);
        }

        /// <summary>
        /// Attaching is allowed only while at least one visual is selected in the editor; the
        /// template argument is not checked.
        /// </summary>
        private bool CanAttachPartToSelectedElements(PartTemplate template)
        {
            return _editingSource.EditorView.Visuals.Selected.Count > 0;
        }

        private RelayCommand<PartTemplate> _attachPartToSelectedElementsCommand;

        public RelayCommand<PartTemplate> AttachPartToSelectedElementsCommand
        {
            get
            {
                return _attachPartToSelectedElementsCommand ??
                       (_attachPartToSelectedElementsCommand =
                           new RelayCommand<PartTemplate>(AttachPartToSelectedElements, CanAttachPartToSelectedElements));
            }
        }

        /// <summary>
        /// Passes the request on to the editing source, which shows the part library.
        /// </summary>
        private void OpenPartLibrary()
        {
            _editingSource.ShowPartLibrary();
        }

        private RelayCommand _openPartLibraryCommand;

        public RelayCommand OpenPartLibraryCommand
        {
            get
            {
                return _openPartLibraryCommand ??
                       (_openPartLibraryCommand =
                           new RelayCommand(OpenPartLibrary));
            }
        }
    }
}
