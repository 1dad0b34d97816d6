/*
 * Keeps a searchable, selectable grid list of the nest editor's current copies in step with the
 * editor. The list is rebuilt from NestEditor.CurrentCopies whenever the editor reports completed
 * changes, and a filtered view over it applies the search text. Grid selection changes set the
 * virtual-selection flag on the matching copy visuals and redraw the canvas. SelectCopies works
 * the other way: it sets item and visual flags together and raises an event so the grid can mirror
 * them. Selection commands, a paste that places copies beside the selection, and a deferred scroll
 * request all work on the same collection and editor state.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Quaneren.Presentation.Core;

namespace Quaneren.PatternSmith.ProjectEditing
{
    /// <summary>
    /// The constructor subscribes to the editor, so Cleanup must be called to detach the handler
    /// and release the items.
    /// </summary>
    public class CopyExplorer : ObservableObject, IDataGridSynchronizationContext, IScrollIntoViewDataContext
    {
        /// <summary>
        /// The filter and the selection code cast entries to CopyExplorerItem, so any other item
        /// type in this collection would throw.
        /// </summary>
        public ObservableCollection<IDataGridSynchronizationItem> Collection { get; } = new ObservableCollection<IDataGridSynchronizationItem>();

        public CopyExplorer(ProjectDocument document)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));

            Document.NestEditor.ChangesCompleted += NestEditor_ChangesCompleted;
        }

        public override void Cleanup()
        {
            Document.NestEditor.ChangesCompleted -= NestEditor_ChangesCompleted;
            ClearCollection();

            base.Cleanup();
        }

        public ProjectDocument Document { get; }

        #region DataGrid

        private ICollectionView _collectionView;

        private ICollectionView GetCollectionView()
        {
            var view = CollectionViewSource.GetDefaultView(Collection);

            // An item passes when the search is null, empty or whitespace, or when its lowercased
            // name contains the lowercased search text; "Sl" keeps an item named "Left Sleeve".
            view.Filter = i =>
            {
                var item = (CopyExplorerItem)i;
                if (string.IsNullOrWhiteSpace(_searchString)) return true;

                var lower = _searchString.ToLower();
                var itemName = item.Name.ToLower();
                return itemName.StartsWith(lower) || itemName.Contains(lower);
            };

            return view;
        }

        public ICollectionView CollectionView => _collectionView ?? (_collectionView = GetCollectionView());

        /// <summary>
        /// The returned sequence is lazy, so items are created only when RebuildCollection
        /// enumerates it.
        /// </summary>
        private IEnumerable<CopyExplorerItem> BuildExplorerItems()
        {
            if (Document.NestEditor.CurrentCopies == null || !Document.NestEditor.CurrentCopies.Any())
                return new List<CopyExplorerItem>();

            // Counts copies per source so each item knows how many copies share its source: with
            // three copies of one source and one of another, those three items get 3 and the other
            // gets 1.
            var groups = Document.NestEditor.CurrentCopies
                .GroupBy(i => i.Key.Source)
                .ToDictionary(g => g.Key, g => g.ToList());

            return Document.NestEditor.CurrentCopies
                .Select(p => new CopyExplorerItem(Document.NestEditor, p.Value, groups[p.Key.Source].Count()));
        }

        private void ClearCollection()
        {
            Collection.ForEach(i => i.Cleanup());
            Collection.Clear();

            // The view is refreshed and then dropped, so the next read of CollectionView goes
            // through GetCollectionView again and reapplies the filter.
            CollectionView.Refresh();
            _collectionView = null;
            RaisePropertyChanged();
        }

        private void RebuildCollection()
        {
            ClearCollection();

            foreach (var item in BuildExplorerItems())
                Collection.Add(item);

            CollectionView.Refresh();
        }

        /// <summary>
        /// The initial load and later edits both rebuild the whole list, but only a later edit also
        /// raises a property change.
        /// </summary>
        private void NestEditor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // If we are still loading on startup, rebuild the collection and exit out early.
            if (e.IsInitialRequested)
            {
                RebuildCollection();
                return;
            }

            // Otherwise we have a change event, so rebuild the collection and raise property changes.
            RebuildCollection();
            RaisePropertyChanged();
        }

        #endregion

        #region Synchronization

        public event EventHandler SynchronizeDataGridSelectedItemsRequested;
        public event EventHandler ClearDataGridSelectedItemsRequested;

        #endregion

        #region Search

        private string _searchString;

        public string SearchString
        {
            get => _searchString;
            set
            {
                // Refresh runs after Set so the filter sees the new text.
                Set(() => SearchString, ref _searchString, value);
                CollectionView.Refresh();
            }
        }

        private RelayCommand _clearSearchCommand;

        private void ClearSearch()
        {
            SearchString = "";
            ScrollToSelectedItem();
        }

        /// <summary>
        /// Disabled while the search is null, empty or whitespace, because the filter already
        /// passes every item then.
        /// </summary>
        private bool CanClearSearch() => !string.IsNullOrWhiteSpace(SearchString);

        public RelayCommand ClearSearchCommand => _clearSearchCommand ??
                                                  (_clearSearchCommand = new RelayCommand(ClearSearch, CanClearSearch));

        #endregion

        #region Selection

        /// <summary>
        /// An item counts as selected when its visual's copy Id appears in copies. Every item gets
        /// both IsSelected and the visual's virtual flag set to that result, so the call replaces
        /// the selection instead of adding to it.
        /// </summary>
        public void SelectCopies(IList<Copy> copies)
        {
            foreach (var item in Collection.Cast<CopyExplorerItem>())
            {
                var selected = copies.FirstOrDefault(e => e.Id == ((CopyVisualBuilder)item.Visual).Copy.Id) != null;
                item.IsSelected = selected;
                item.Visual.IsVirtuallySelected = selected;
            }

            Document.NestEditor.Canvas.Render();
            SynchronizeDataGridSelectedItemsRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clears only the items' IsSelected flags and leaves the visuals' virtual selection
        /// unchanged.
        /// </summary>
        public void ClearSelectedCopies()
        {
            foreach (var item in Collection)
                item.IsSelected = false;

            ClearDataGridSelectedItemsRequested?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler VirtualSelectionChanged;
        private RelayCommand<SelectionChangedEventArgs> _selectionChangedCommand;

        /// <summary>
        /// Pushes grid changes onto the visuals: removed rows lose virtual selection and added rows
        /// gain it. The menu commands then re-query CanExecute, because their availability depends
        /// on how many copies are virtually selected.
        /// </summary>
        private void SelectionChanged(SelectionChangedEventArgs e)
        {
            foreach (var removed in e.RemovedItems.Cast<CopyExplorerItem>())
                removed.Visual.IsVirtuallySelected = false;

            foreach (var added in e.AddedItems.Cast<CopyExplorerItem>())
                added.Visual.IsVirtuallySelected = true;

            Document.NestEditor.Canvas?.Render();

            VirtualSelectionChanged?.Invoke(this, EventArgs.Empty);

            RaisePropertyChanged();

            SelectAllCommand.RaiseCanExecuteChanged();
            SelectAllIdenticalCommand.RaiseCanExecuteChanged();
            InvertSelectionCommand.RaiseCanExecuteChanged();
        }

        public RelayCommand<SelectionChangedEventArgs> SelectionChangedCommand =>
            _selectionChangedCommand ?? (_selectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(SelectionChanged));

        public Visibility SelectionContextMenuSeparatorVisibility => CanSelectAll() || CanInvertSelection()
            ? Visibility.Visible
            : Visibility.Collapsed;

        private void SelectAll()
        {
            if (!CanSelectAll()) return;

            var copies = Document.NestEditor.CurrentCopies.Select(p => p.Key).ToList();
            SelectCopies(copies);
        }

        /// <summary>
        /// True while any copy is not virtually selected, so it turns false once everything is
        /// selected.
        /// </summary>
        private bool CanSelectAll()
        {
            return Document.NestEditor.CurrentCopies.Any(p => !p.Value.IsVirtuallySelected);
        }

        private RelayCommand _selectAllCommand;

        public RelayCommand SelectAllCommand => _selectAllCommand ??
                                                (_selectAllCommand = new RelayCommand(SelectAll, CanSelectAll));

        public Visibility SelectAllVisibility => CanSelectAll() ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Needs exactly one virtually selected copy, then selects every copy whose source has the
        /// same PersistentId; if that source has four copies, all four become selected.
        /// </summary>
        private void SelectAllIdentical()
        {
            if (!CanSelectAllIdentical()) return;

            var selected = Document.NestEditor.CurrentCopies.First(p => p.Value.IsVirtuallySelected);

            var copies = Document.NestEditor.CurrentCopies
                .Where(p => ((CopyVisualBuilder)p.Value).Copy.Source.PersistentId == selected.Key.Source.PersistentId)
                .Select(p => p.Key)
                .ToList();

            SelectCopies(copies);
        }

        private bool CanSelectAllIdentical()
        {
            return Document.NestEditor.CurrentCopies.Count(p => p.Value.IsVirtuallySelected) == 1;
        }

        private RelayCommand _selectAllIdenticalCommand;

        public RelayCommand SelectAllIdenticalCommand => _selectAllIdenticalCommand ??
                                                         (_selectAllIdenticalCommand = new RelayCommand(SelectAllIdentical, CanSelectAllIdentical));

        public Visibility OneSelectedVisibility => Document.NestEditor.CurrentCopies.Count(p => p.Value.IsVirtuallySelected) == 1
            ? Visibility.Visible
            : Visibility.Collapsed;

        /// <summary>
        /// The unselected copies are gathered before anything changes; with five copies and two
        /// selected, the other three end up selected.
        /// </summary>
        private void InvertSelection()
        {
            var copies = Document.NestEditor.CurrentCopies
                .Where(p => p.Value.IsVirtuallySelected == false)
                .Select(p => p.Key)
                .ToList();

            ClearSelectedCopies();
            SelectCopies(copies);
        }

        private bool CanInvertSelection() => Document.NestEditor.CurrentCopies.Any(p => p.Value.IsVirtuallySelected);

        private RelayCommand _invertSelectionCommand;

        public RelayCommand InvertSelectionCommand => _invertSelectionCommand ??
                                                      (_invertSelectionCommand = new RelayCommand(InvertSelection, CanInvertSelection));

        public Visibility InvertSelectionVisibility => CanInvertSelection()
            ? Visibility.Visible
            : Visibility.Collapsed;

        #endregion

        #region Paste

        /// <summary>
        /// With nothing selected, pastes without setting a position; otherwise it first aims the
        /// input point to the right of the selection.
        /// </summary>
        private void Paste()
        {
            var selected = Document.NestEditor.CurrentCopies.GetRealOrVirtualSelected();
            if (!selected.Any())
            {
                Document.PasteCommand.Execute(EditorViewSource.NestEditor);
                return;
            }

            var selectedBounds = new RectangularBounds(selected);
            // Hidden-material templates take the spacing from application settings; otherwise the
            // current nest's material supplies it.
            var defaultEdgeSpacing = Document.Project.CurrentMaterialTemplate.IsHideMaterial
                ? AppSettings.Default.HideShotSettings.DefaultEdgeSpacing
                : Document.Project.CurrentNest.Material.EdgeSpacing;

            // X is the right edge plus half the width plus the spacing, and Y is the vertical
            // center. For bounds from X 0 to 100 with spacing 5, X is 155, the center of a
            // same-width area one spacing to the right.
            var nestLocation = new SharpDX.Vector2(
                (float)(selectedBounds.Max.X + selectedBounds.Width / 2.0 + defaultEdgeSpacing),
                (float)selectedBounds.Center.Y);

            // The nest point is converted to a screen point and handed to the input manager before
            // the paste command runs.
            var screenPoint = Document.NestEditor.Canvas.Viewer.GetViewPoint(nestLocation);
            Document.NestEditor.InputEventManager.SetPointsTo(screenPoint.ToPoint());
            Document.PasteCommand.Execute(EditorViewSource.NestEditor);
        }

        private bool CanPaste() => Document.CanNestPatterns;

        private RelayCommand _pasteCommand;

        public RelayCommand PasteCommand => _pasteCommand ?? (_pasteCommand = new RelayCommand(Paste, CanPaste));

        #endregion

        #region ScrollIntoView

        public event EventHandler<ScrollIntoViewEventArgs> RequestBringIntoView;
        private RelayCommand _scrollToSelectedItemCommand;

        /// <summary>
        /// Does nothing when no item is selected. The request is queued at Background priority, so
        /// it runs after higher-priority pending dispatcher work such as layout and rendering.
        /// </summary>
        public void ScrollToSelectedItem()
        {
            var item = Collection.FirstOrDefault(i => i.IsSelected);
            if (item == null) return;

            Application.Current.Dispatcher.BeginInvoke(new System.Action(() => RequestBringIntoView?.Invoke(this, new ScrollIntoViewEventArgs(item))),
                DispatcherPriority.Background);
        }

        public RelayCommand ScrollToSelectedItemCommand => _scrollToSelectedItemCommand ??
                                                           (_scrollToSelectedItemCommand = new RelayCommand(ScrollToSelectedItem));

        #endregion
    }
}
