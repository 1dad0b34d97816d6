/*
 * Keeps the list of patterns in step with the project editor, one PatternExplorerItem row per
 * pattern. The rows are rebuilt wholesale each time the editor reports completed changes. A WPF
 * collection view filters the rows by a search string against the pattern name, the group name, or
 * both, and at least one of the two stays enabled. Selection runs both ways. Grid selection
 * changes set the patterns' virtual selection and re-render the canvas. SelectPatterns and
 * ClearSelectedPatterns set the row flags and raise events that ask the view to bring the grid's
 * selected items in line. Cleanup must be called to unsubscribe from the project editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting;
using Quaneren.Presentation.Project;
using Quaneren.Presentation.Project.Properties;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    ///     This focuses primarily on the patterns and the groups.
    /// </summary>
    public class PatternExplorer : ObservableObject, IDataGridSynchronizationContext, IScrollIntoViewDataContext
    {
        /// <summary>
        /// Cached view with the search filter attached. ClearCollection resets it to null, so the
        /// next read of CollectionView builds it again.
        /// </summary>
        private ICollectionView _collectionView;
        private String _searchString;

        public PatternExplorer(ProjectDocument document)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            // Cleanup removes this handler again.
            Document.ProjectEditor.ChangesCompleted += ProjectEditor_ChangesCompleted;
        }

        public override void Cleanup()
        {
            Document.ProjectEditor.ChangesCompleted -= ProjectEditor_ChangesCompleted;
            ClearCollection();
            base.Cleanup();
        }

        /// <summary>
        ///     Returns the currently hosting document object
        /// </summary>
        public ProjectDocument Document { get; }

        #region collection handling

        public ObservableCollection<IDataGridSynchronizationItem> Collection { get; } = new ObservableCollection<IDataGridSynchronizationItem>();

        private ICollectionView GetCollectionView()
        {
            // The default view is shared by every binding to Collection, so the filter set here
            // applies to all of them.
            var collection = CollectionViewSource.GetDefaultView(Collection);

            // only UI purpose presenting with filtering...
            collection.Filter = i =>
            {
                // An empty or whitespace search keeps every row.
                if (String.IsNullOrWhiteSpace(_searchString))
                    return true;
                // This cast assumes every row in Collection is a PatternExplorerItem.
                var item = (PatternExplorerItem)i;
                if (_isSearchingPatternName)
                {
                    // A case-insensitive match anywhere in the name keeps the row; for example,
                    // the search "lee" keeps "Sleeve".
                    if (item.Name.StartsWith(_searchString, StringComparison.OrdinalIgnoreCase) || item.Name.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                if (_isSearchingGroupName)
                {
                    // The group name must begin with the search text, so "Sle" matches the group
                    // "Sleeves" but "eve" does not. A row without a group has an empty group name
                    // and matches no non-blank search.
                    if (item.GroupName.StartsWith(_searchString, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                // The row is hidden when neither enabled field matches.
                return false;
            };

            return collection;
        }

        public ICollectionView CollectionView => _collectionView ?? (_collectionView = GetCollectionView());

        private PatternExplorerItem BuildExplorerItem(PatternVisual visual)
        {
            var pattern = visual.Pattern;
            // If the pattern's group key is not in the project's groups, the row gets a null
            // group.
            var group = Document.Project.PatternGroups.TryGetValue(pattern.Group, out var g) ? g : null;
            // The cut-and-nested copy count is computed under the restriction condition taken from
            // the project's nest settings.
            var copyCount = Document.Project.GetCutAndNestedCopyCount(pattern, Document.SettingsSource.ProjectSettings.GetChildSettings<INestSettings>().CutCopyRestrictionCondition);
            var quota = pattern.Constraints.Quota.TotalQuota;
            // The display text is formatted from the copy count and the pattern's total quota.
            var copyCountString = String.Format(Resources.NumberOfCopies, copyCount, quota);
            return new PatternExplorerItem(Document.ProjectEditor, visual, copyCountString, copyCount, group);
        }

        private void ClearCollection()
        {
            // Each row's Cleanup unsubscribes it from its visual's selection event before the row
            // is removed.
            Collection?.ForEach(i => i.Cleanup());
            Collection.Clear();
            // The view is refreshed and then dropped, so the next access rebuilds it and
            // reattaches the filter.
            CollectionView.Refresh();
            _collectionView = null;
            RaisePropertyChanged();
        }

        public void RebuildCollection()
        {
            ClearCollection();
            // Rows are added in the order in which the editor enumerates its patterns.
            foreach (var kvp in Document.ProjectEditor.Patterns)
            {
                Collection.Add(BuildExplorerItem(kvp.Value));
            }
            CollectionView.Refresh();
        }

        #endregion

        #region synchronization

        private void ProjectEditor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Both paths rebuild the rows; only a change that is not the initial request also
            // raises a property change afterwards.
            if (e.IsInitialRequested)
            {
                RebuildCollection();
                return;
            }

            RebuildCollection();
            RaisePropertyChanged();
        }

        public event EventHandler SynchronizeDataGridSelectedItemsRequested;

        public event EventHandler ClearDataGridSelectedItemsRequested;

        #endregion

        #region search

        public String SearchString
        {
            get { return _searchString; }
            set
            {
                Set(() => SearchString, ref _searchString, value);
                // Re-applies the filter to the new search text.
                CollectionView.Refresh();
            }
        }

        /// <summary>
        /// Both search fields start enabled, and the two setters below never let both be off at
        /// once.
        /// </summary>
        private bool _isSearchingPatternName = true;
        private bool _isSearchingGroupName = true;

        public bool IsSearchingPatternName
        {
            get => _isSearchingPatternName;
            set
            {
                Set(() => IsSearchingPatternName, ref _isSearchingPatternName, value);
                // Switching off pattern-name search while group search is already off turns group
                // search back on. That setter refreshes the view, so this one returns without a
                // second refresh.
                if (!value && !_isSearchingGroupName)
                {
                    IsSearchingGroupName = true;
                    return;
                }
                CollectionView.Refresh();
            }
        }

        public bool IsSearchingGroupName
        {
            get => _isSearchingGroupName;
            set
            {
                Set(() => IsSearchingGroupName, ref _isSearchingGroupName, value);
                // Mirrors IsSearchingPatternName: at least one search field always stays on.
                if (!value && !_isSearchingPatternName)
                {
                    IsSearchingPatternName = true;
                    return;
                }
                CollectionView.Refresh();
            }
        }

        /* ** ClearSearchCommand ** */

        private RelayCommand _clearSearchCommand;

        private void ClearSearch()
        {
            // Clearing the search shows every row again, and the first selected row is then
            // scrolled back into view.
            SearchString = "";
            ScrollToSelectedItem();
        }

        private bool CanClearSearch() => !String.IsNullOrWhiteSpace(SearchString);

        public RelayCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new RelayCommand(ClearSearch, CanClearSearch));

        #endregion

        #region select & deselect

        /// <summary>
        /// Tries to select the given patterns virtually.
        /// </summary>
        public void SelectPatterns(IList<Pattern> patterns)
        {
            foreach (var item in Collection.Cast<PatternExplorerItem>())
            {
                // Rows are matched to the given patterns by PersistentId. This assumes each row's
                // visual is a PatternVisualBuilder.
                var isIn = patterns.FirstOrDefault(p => p.PersistentId == ((PatternVisualBuilder)item.Visual).Pattern.PersistentId) != null;
                // Sets both the row flag and the visual's virtual selection; the row also mirrors
                // the visual through its IsVirtuallySelectedChanged handler.
                item.IsSelected = isIn;
                item.Visual.IsVirtuallySelected = isIn;
            }
            Document.ProjectEditor.Canvas.Render();
            // Asks the view to copy the rows' IsSelected flags into the grid's selected items.
            SynchronizeDataGridSelectedItemsRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears the virtual selection.
        /// </summary>
        public void ClearSelectedPatterns()
        {
            // Only the row flags are cleared here; this method leaves the visuals' virtual
            // selection as it is.
            foreach(var item in Collection)
            {
                item.IsSelected = false;
            }
            ClearDataGridSelectedItemsRequested?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region react on selection

        public event EventHandler VirtualSelectionChanged;

        /// <summary>
        /// Removals are applied before additions, so an item that is in both lists ends up
        /// selected.
        /// </summary>
        private void SelectionChanged(SelectionChangedEventArgs e)
        {
            foreach (var item in e.RemovedItems.Cast<PatternExplorerItem>())
            {
                item.Visual.IsVirtuallySelected = false;
            }
            foreach (var item in e.AddedItems.Cast<PatternExplorerItem>())
            {
                item.Visual.IsVirtuallySelected = true;
            }
            Document.ProjectEditor.Canvas.Render();
            VirtualSelectionChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged();
            // Select all and invert depend on virtual selection, so their enabled state is
            // re-queried after every change.
            SelectAllCommand.RaiseCanExecuteChanged();
            InvertSelectionCommand.RaiseCanExecuteChanged();
        }

        public RelayCommand<SelectionChangedEventArgs> SelectionChangedCommand => _selectionChangedCommand ?? (_selectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(SelectionChanged));

        /// <summary>
        /// The separator is shown whenever at least one of the select-all and invert menu entries
        /// is available.
        /// </summary>
        public Visibility SelectionContextMenuSeparatorVisibility => CanSelectAll() || CanInvertSelection() ? Visibility.Visible : Visibility.Collapsed;

        private RelayCommand<SelectionChangedEventArgs> _selectionChangedCommand;

        #endregion

        #region select all

        private void SelectAll()
        {
            if (!CanSelectAll()) return;
            var patterns = Document.ProjectEditor.Patterns.Select(p => ((PatternVisualBuilder)p.Value).Pattern).ToList();
            SelectPatterns(patterns);
        }

        /// <summary>
        /// Enabled while any of the nest editor's current copies is not virtually selected.
        /// </summary>
        private bool CanSelectAll() => Document.NestEditor.CurrentCopies.Any(p => !p.Value.IsVirtuallySelected);

        public RelayCommand SelectAllCommand => _selectAllCommand ?? (_selectAllCommand = new RelayCommand(SelectAll, CanSelectAll));

        public Visibility SelectAllVisibility => CanSelectAll() ? Visibility.Visible : Visibility.Collapsed;

        private RelayCommand _selectAllCommand;

        /// <summary>
        /// Visible only when exactly one current copy is virtually selected.
        /// </summary>
        public Visibility OneSelectedVisibility => Document.NestEditor.CurrentCopies.Count(p => p.Value.IsVirtuallySelected) == 1 ? Visibility.Visible : Visibility.Collapsed;

        #endregion

        #region invert selection

        private void InvertSelection()
        {
            // Collects the unselected patterns before clearing. SelectPatterns then marks only
            // those patterns, so with A selected among A, B and C, the result is B and C selected
            // and A not.
            var patterns = Document.ProjectEditor.Patterns.Where(p => !p.Value.IsVirtuallySelected).Select(p => ((PatternVisualBuilder)p.Value).Pattern).ToList();
            ClearSelectedPatterns();
            SelectPatterns(patterns);
        }

        private bool CanInvertSelection() => Document.NestEditor.CurrentCopies.Any(p => p.Value.IsVirtuallySelected);

        public RelayCommand InvertSelectionCommand => _invertSelectionCommand ?? (_invertSelectionCommand = new RelayCommand(InvertSelection, CanInvertSelection));

        public Visibility InvertSelectionVisibility => CanInvertSelection() ? Visibility.Visible : Visibility.Collapsed;

        private RelayCommand _invertSelectionCommand;

        #endregion

        #region paste

        private void Paste()
        {
            var selected = Document.ProjectEditor.Patterns.GetRealOrVirtualSelected();
            // With nothing selected, the paste goes to the editor's default position.
            if (!selected.Any())
            {
                Document.PasteCommand.Execute(EditorViewSource.ProjectEditor);
                return;
            }

            var bounds = new RectangularBounds(selected.Select(p => p.GetPresentationBounds()));
            // The anchor lies half a selection width to the right of the selection's right edge,
            // at its vertical center. For X 0..100 and Y 0..40, that gives (150, 20).
            var centerBounds = new SharpDX.Vector2((float)(bounds.Max.X + bounds.Width / 2), (float)bounds.Center.Y);
            var center = Document.ProjectEditor.Canvas.Viewer.GetViewPoint(centerBounds);

            // The anchor is converted to view coordinates and set as the input pointer, so the
            // pasted patterns land beside the selection.
            Document.ProjectEditor.InputEventManager.SetPointsTo(center.ToPoint());

            Document.PasteCommand.Execute(EditorViewSource.ProjectEditor);
        }

        private bool CanPaste() => Document.CanAddPatterns;

        public RelayCommand PasteCommand => _pasteCommand ?? (_pasteCommand = new RelayCommand(Paste, CanPaste));

        private RelayCommand _pasteCommand;

        #endregion

        /* ** ScrollToSelectedItemCommand ** */

        public event EventHandler<ScrollIntoViewEventArgs> RequestBringIntoView;

        public void ScrollToSelectedItem()
        {
            // Only the first selected row is scrolled to; with no selected row, nothing happens.
            var item = Collection.FirstOrDefault(i => i.IsSelected);
            if (item == null)
                return;
            // The scroll is queued at Background priority, so it runs after higher-priority work
            // such as layout of the refreshed view.
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                RequestBringIntoView?.Invoke(this, new ScrollIntoViewEventArgs(item));
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private RelayCommand _scrollToSelectedItemCommand;

        public RelayCommand ScrollToSelectedItemCommand => _scrollToSelectedItemCommand ?? (_scrollToSelectedItemCommand = new RelayCommand(ScrollToSelectedItem));
    }
}
