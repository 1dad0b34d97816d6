/*
 * Backs the pattern collection list: it holds the observable list of PatternCollectionItem
 * entries, a sorted and filtered view over them, and the selection handshake with the editor.
 * Reset clears state, and Build then places the edited pattern first as selected. The remaining
 * patterns stay in _patterns, and the lazy-population supervisor adds them later through
 * OnInitialPopulating and PopulateBatch, tracked by _currentPopulation. GoToNextSelectedItem
 * decides whether the editor may switch entries, saving or discarding changes, and AddItem,
 * ReplaceItem and RemoveItem keep the list and that selection consistent.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Behaviors;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.PatternSmith.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Project;

namespace Quaneren.PatternSmith.PatternEditing
{
  public class PatternCollectionManager : ObservableObject, ILazyPopulationSource
  {
    #region Private Fields

    private readonly ObservableCollection<PatternCollectionItem> _collection = new ObservableCollection<PatternCollectionItem>();

    /// <summary>
    /// Index into _patterns of the next pattern that has no entry yet.
    /// </summary>
    private int _currentPopulation;

    /// <summary>
    /// Patterns still to populate lazily; this excludes _pattern, which Build adds directly.
    /// </summary>
    private ReadOnlyCollection<Core.Pattern> _patterns;

    private Core.Pattern _pattern;

    private ICollectionView _collectionView;

    private ILazyPopulationSupervisor _populationSupervisor;

    private string _searchString;

    private RelayCommand _clearSearchCommand;

    private bool _isShowingOnlyNewPatterns;

    #endregion

    #region Constructors

    public PatternCollectionManager(EditorWindowContext windowContext)
    {
      EditorWindowContext = windowContext ?? throw new ArgumentNullException(nameof(windowContext));
    }

    #endregion

    public EditorWindowContext EditorWindowContext { get; }

    public ObservableCollection<PatternCollectionItem> Collection => _collection;

    public double GeneratePatternImageWidth => EditorWindowContext.GeneratePatternImageWidth;

    public double GeneratePatternImageHeight => EditorWindowContext.GeneratePatternImageHeight;

    private ICollectionView GetCollectionView()
    {
      // GetDefaultView returns the shared default view of _collection, so this sort and filter
      // apply wherever the collection is bound.
      var collectionView = CollectionViewSource.GetDefaultView(_collection);

      // Entries are ordered naturally by SortName, ascending.
      var comparer = new NaturalSortComparer(nameof(PatternCollectionItem.SortName), ListSortDirection.Ascending);
      ((ListCollectionView)collectionView).CustomSort = comparer;

      collectionView.Filter = i =>
      {
        var item = (PatternCollectionItem)i;

        // The new-only toggle is applied before the search text, and a blank search then keeps
        // every remaining entry.
        if (_isShowingOnlyNewPatterns == true && item.IsNewPattern == false)
        {
          return false;
        }

        if (string.IsNullOrWhiteSpace(_searchString) == true)
        {
          return true;
        }

        // Search matches anywhere in the pattern name and ignores case; for example, "ab" matches
        // "Slab".
        return item.Configuration.Pattern.Name.StartsWith(_searchString, StringComparison.OrdinalIgnoreCase) ||
        item.Configuration.Pattern.Name.Contains(_searchString, StringComparison.OrdinalIgnoreCase);
      };

      return collectionView;
    }

    public ICollectionView CollectionView => _collectionView ?? (_collectionView = GetCollectionView());

    public void Build(ReadOnlyCollection<Core.Pattern> patterns, Core.Pattern pattern, bool isNewPattern)
    {
      if (pattern == null)
      {
        throw new ArgumentNullException(nameof(pattern));
      }

      // Any earlier selection is cleared before the new build.
      if (PreviousSelectedItem != null)
      {
        PreviousSelectedItem.IsSelected = false;
        PreviousSelectedItem = null;
      }

      NextSelectedItem = null;

      // The edited pattern is removed from the lazy list so it is not added twice. For example,
      // patterns A, B, C with B edited leave A and C to populate, while B is added now as
      // selected.
      var editablePatterns = patterns.ToList();
      editablePatterns.Remove(pattern);
      _patterns = editablePatterns.AsReadOnly();

      _pattern = pattern;

      // Build adds entries without clearing _collection, so Reset is what empties it between
      // builds.
      _collection.Add(new PatternCollectionItem(this, EditorWindowContext, _pattern, isNewPattern: isNewPattern, isSelected: true));

      // Starts lazy population of the rest if a supervisor is already attached.
      PopulationSupervisor?.RequestPopulatingCollection();
    }

    public void Reset()
    {
      _patterns = null;
      _pattern = null;
      _currentPopulation = 0;
      _collection.Clear();
      // The refresh and the supervisor reset follow the clear, so population starts again from
      // index zero after the next Build.
      CollectionView.Refresh();
      PopulationSupervisor?.ResetForPopulatingCollection();
    }

    public ILazyPopulationSupervisor PopulationSupervisor
    {
      get => _populationSupervisor;
      set
      {
        _populationSupervisor = value;
        // Assigning a supervisor requests population immediately.
        _populationSupervisor?.RequestPopulatingCollection();
      }
    }

    /// <summary>
    /// Adds one entry per call. Returns false once every pattern in _patterns has an entry, or when
    /// nothing was built.
    /// </summary>
    public bool OnInitialPopulating()
    {
      if (_patterns == null || _currentPopulation >= _patterns.Count)
      {
        return false;
      }


      var item = new PatternCollectionItem(this, EditorWindowContext, _patterns[_currentPopulation++]);
      _collection.Add(item);

      return true;
    }

    public void OnInitialPopulatingEnded()
    {
      EditorWindowContext.ScrollToSelectedPattern();
    }

    /// <summary>
    /// Number of entries added per PopulateBatch call: 15 in tile layout, 25 otherwise.
    /// </summary>
    private int PopulatingBatchCount => IsTileLayout == true ? 15 : 25;

    public bool PopulateBatch()
    {
      if (_patterns == null || _currentPopulation >= _patterns.Count)
      {
        return false;
      }

      // The batch is capped by what remains. For example, 40 left in list layout gives 25 now, 15
      // on the next call, and then false.
      var count = _patterns.Count - _currentPopulation;
      var batchCount = count > PopulatingBatchCount ? PopulatingBatchCount : count;

      foreach (var pattern in _patterns.Skip(_currentPopulation).Take(batchCount))
      {
        var item = new PatternCollectionItem(this, EditorWindowContext, pattern);
        _collection.Add(item);
      }

      _currentPopulation += batchCount;

      return true;
    }

    public PatternCollectionItem PreviousSelectedItem { get; set; }

    public PatternCollectionItem NextSelectedItem { get; private set; }

    /// <summary>
    /// Returns true when the editor may move from its current pattern to item, discarding or saving
    /// changes as needed, and false to keep the current selection.
    /// </summary>
    public bool GoToNextSelectedItem(PatternCollectionItem item)
    {
      // The entry for the pattern open in the editor, or null when that pattern has no entry.
      var itemInEditor = GetItem(EditorWindowContext.EditablePattern);

      // Reselecting the entry already in the editor does not count as a switch.
      if (item == null || item.References(itemInEditor))
      {
        NextSelectedItem = null;
        return false;
      }
      // Set before the context calls below so it is in place while they run; it is cleared again
      // if the switch fails.
      NextSelectedItem = item;

      // If the edited entry has no unsaved changes, or there is no entry and the data-model change
      // count is zero, changes are discarded without asking.
      if (itemInEditor != null && itemInEditor.HasChanges == false)
      {
        EditorWindowContext.CancelChanges();
        return true;
      }

      if (itemInEditor == null && EditorWindowContext.PatternEditor.UndoRedoManager.DataModelChangeCount == 0)
      {
        EditorWindowContext.CancelChanges();
        return true;
      }

      // A false answer from the save dialog discards the changes. Otherwise the changes are
      // accepted, and a failed accept keeps the current selection.
      if (SaveChangesConfirmationDialog.Show(EditorWindowContext.EditorWindow) == false)
      {
        EditorWindowContext.CancelChanges();
        return true;
      }

      var accepted = EditorWindowContext.AcceptChanges(FinalizeEditOption.AcceptChanges);
      if (accepted == true)
      {
        return true;
      }

      NextSelectedItem = null;
      return false;
    }

    /// <summary>
    /// Turns every pattern not yet populated into an entry at once and marks population complete.
    /// </summary>
    private void PopulateRemaining()
    {
      if (_currentPopulation >= _patterns.Count)
      {
        return;
      }

      var patterns = _patterns.Skip(_currentPopulation).Take(_patterns.Count - _currentPopulation);
      patterns.ForEach(i =>
      {
        var item = new PatternCollectionItem(this, EditorWindowContext, i);
        _collection.Add(item);
      });
      _currentPopulation = _patterns.Count;
    }

    public string SearchString
    {
      get => _searchString;
      set
      {
        Set(() => SearchString, ref _searchString, value);

        // All patterns need entries before filtering; otherwise matches that were not yet
        // populated would be missing from the results.
        PopulateRemaining();
        CollectionView.Refresh();
      }
    }

    private void ClearSearch()
    {
      // Setting the property runs the same populate-and-refresh path as typing.
      SearchString = string.Empty;
      EditorWindowContext.ScrollToSelectedPattern();
    }

    private bool CanClearSearch()
    {
      // Clear is enabled only while the search holds non-whitespace text.
      return string.IsNullOrWhiteSpace(SearchString) == false;
    }

    public RelayCommand ClearSearchCommand => _clearSearchCommand ?? (_clearSearchCommand = new RelayCommand(ClearSearch, CanClearSearch));

    public bool IsShowingOnlyNewPatterns
    {
      get => _isShowingOnlyNewPatterns;
      set
      {
        Set(() => IsShowingOnlyNewPatterns, ref _isShowingOnlyNewPatterns, value);
        // The refresh reapplies the filter, and the list scrolls back to the selected entry.
        CollectionView.Refresh();
        EditorWindowContext.ScrollToSelectedPattern();
      }
    }

    /// <summary>
    /// Next number for a nameless entry's sort key. Keys that start with the NoNameInBrackets text
    /// have that prefix and its dash stripped, the highest remaining text is parsed, and one is
    /// added. For example, suffixes 0 and 2 give 3; with no parseable suffix the result is 0.
    /// </summary>
    private int GetNextSortingIndex()
    {
      return
        Collection
          .Select(i => i.SortName)
          .Where(s => s.StartsWith(Presentation.Core.Properties.Resources.NoNameInBrackets))
          .Select(n => n.Replace(Presentation.Core.Properties.Resources.NoNameInBrackets + "-", ""))
          .OrderByDescending(n => n)
          .FirstOrDefault() is var maxName &&
        int.TryParse(maxName, out int maxIndex)
        ? maxIndex + 1
        : 0;
    }

    public void AddItem(PatternCollectionItem item)
    {
      var previousSelectedItem = PreviousSelectedItem;
      // A selected new entry first clears every other selection without negotiation, so only it
      // shows as selected during the switch.
      if (item.IsSelected)
      {
        _collection.ForEach(i => i.SetSelectionState(false));
      }

      // Nameless entries get the NoNameInBrackets text plus a dash and a number as their key,
      // which keeps them distinct in the sort.
      item.SortName = item.IsNameless == false ? item.Name : $"{item.Name}-{GetNextSortingIndex()}";

      _collection.Add(item);

      // Unselected entries are only added. A selected one triggers the editor switch, and on
      // refusal it is deselected and the earlier selection restored.
      if (item.IsSelected == false || GoToNextSelectedItem(item) == true)
      {
        return;
      }

      item.SetSelectionState(false);
      previousSelectedItem?.SetSelectionState(true);
    }

    /// <summary>
    /// Entries match by PersistentId rather than by reference, so a different instance of the same
    /// pattern still finds its entry.
    /// </summary>
    public PatternCollectionItem GetItem(Core.Pattern pattern)
    {
      return pattern == null
        ? null
        : Collection.FirstOrDefault(i => i.Configuration.Pattern.PersistentId.Equals(pattern.PersistentId));
    }

    public bool ReplaceItem(PatternCollectionItem oldItem, PatternCollectionItem newItem)
    {
      var index = _collection.IndexOf(oldItem);
      if (index == -1)
      {
        return false;
      }

      // A nameless replacement keeps the old sort key, so the entry keeps its sorted place. A
      // named one keeps the key set at construction, which is its name.
      if(newItem.IsNameless)
      {
        newItem.SortName = oldItem.SortName;
      }

      // Inserting at the old index keeps the entry's position in the underlying collection.
      _collection.Remove(oldItem);
      _collection.Insert(index, newItem);

      return true;
    }

    public void RemoveItem(PatternCollectionItem item)
    {
      // Neighbours are looked up in display-name order to pick the entry that takes over the
      // selection.
      var referenceList = Collection.OrderBy(i => i.Name).ToList();

      var itemIndex = referenceList.IndexOf(item);
      if (itemIndex == -1)
      {
        return;
      }

      _collection.Remove(item);
      referenceList.Remove(item);

      // When a different entry holds the selection, nothing more is needed; otherwise a
      // replacement is chosen.
      if (PreviousSelectedItem != null && PreviousSelectedItem.References(item) == false)
      {
        return;
      }

      PatternCollectionItem selectedItem = null;
      // The entry now at the same position takes over, or the last one if the removed entry was
      // last. For example, with names A, B, C, removing B selects C, and removing C selects B.
      if (itemIndex < _collection.Count)
      {
        selectedItem = referenceList.ElementAt(itemIndex);
      }
      else
      {
        selectedItem = referenceList.LastOrDefault();
      }

      if (selectedItem != null)
      {
        selectedItem.SetSelectionState(true);
      }
      else
      {
        // An empty list gets a blank new-pattern entry, so there is always something selected.
        selectedItem = new PatternCollectionItem(this, EditorWindowContext, new Core.Pattern(), isNewPattern: true, isSelected: true);
        _collection.Add(selectedItem);
      }

      // The chosen entry becomes NextSelectedItem, then CancelChanges is called on the context and
      // the list scrolls to the selection.
      NextSelectedItem = selectedItem;
      EditorWindowContext.CancelChanges();
      EditorWindowContext.ScrollToSelectedPattern();
    }

    public bool IsTileLayout
    {
      // Stored in the pattern editor settings and read back from there on each access; it also
      // sets the population batch size.
      get => EditorWindowContext.SettingsSource.PatternEditorSettings.IsPatternCollectionTileLayout;
      set
      {
        EditorWindowContext.SettingsSource.PatternEditorSettings.IsPatternCollectionTileLayout = value;
        RaisePropertyChanged(() => IsTileLayout);
        CollectionView.Refresh();
      }
    }
  }
}
