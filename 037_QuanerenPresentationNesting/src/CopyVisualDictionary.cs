/*
 * Maps each nest copy to its CopyVisual and keeps read-only Selected and Unselected lists in step
 * with each visual's selection. Adding a visual, whether by Add, AddRange, a constructor or the
 * indexer, files its copy by its current state and subscribes to IsSelectedChanged. Removing,
 * replacing or clearing unsubscribes the visual and takes the copy out of both lists. Each real
 * selection change moves the copy between lists and re-raises the change as IsSelectedChanged with
 * the copy. Virtual selection is not tracked in the lists; it is computed on demand by scanning
 * the visuals.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Nesting {
  public class CopyVisualDictionary : IDictionary<Quaneren.Core.Nesting.Pattern.Copy, CopyVisual>, IDisposable {
    private readonly List<Quaneren.Core.Nesting.Pattern.Copy> _selected;
    private readonly List<Quaneren.Core.Nesting.Pattern.Copy> _unselected;
    private readonly Dictionary<Quaneren.Core.Nesting.Pattern.Copy, CopyVisual> _dictionary = new Dictionary<Quaneren.Core.Nesting.Pattern.Copy, CopyVisual>();
    public CopyVisualDictionary(Quaneren.Core.Nesting.Nest nest) {
      Nest = nest;
      _selected = new List<Quaneren.Core.Nesting.Pattern.Copy>();
      Selected = new ReadOnlyCollection<Quaneren.Core.Nesting.Pattern.Copy>(_selected);
      _unselected = new List<Quaneren.Core.Nesting.Pattern.Copy>();
      Unselected = new ReadOnlyCollection<Quaneren.Core.Nesting.Pattern.Copy>(_unselected);
    }

    /// <summary>
    /// The visuals are keyed by their own Copy, so duplicate copies throw from the inner
    /// dictionary.
    /// </summary>
    public CopyVisualDictionary(Quaneren.Core.Nesting.Nest nest, IEnumerable<CopyVisual> visuals)
      : this(nest) {
      Nest = nest;
      foreach (var visual in visuals) {
        Add(visual.Copy, visual);
      }
    }

    public CopyVisualDictionary(CopyVisualDictionary dictionary, Quaneren.Core.Nesting.Nest nest)
      : this(nest) {
      foreach (var copy in dictionary) {
        // Each visual is rebuilt against the new nest and keeps its selection state, so it lands
        // in the matching list.
        Add(copy.Key, new CopyVisual(copy.Value, nest));
      }
    }

    protected CopyVisualDictionary(CopyVisualDictionary dictionary, IEnumerable<CopyVisual> newVisuals)
      : this(dictionary.Nest) {
      // Shares the existing visual instances, so both dictionaries subscribe to the same visuals'
      // events.
      foreach (var copy in dictionary) {
        Add(copy.Key, copy.Value);
      }

      foreach (var copyVisual in newVisuals) {
        Add(copyVisual.Copy, copyVisual);
      }
    }

    public void Dispose() {
      // Visuals are disposed before Clear unsubscribes them and empties the lists.
      this.ForEach(i => i.Value.Dispose());
      Clear();
    }

    /**When we are unsure if we are disposing from a shared location (a canvas), and are willing to accept the performance hit in order to maintain applcaition integrity**/
    public void DisposeUnsafe() {
      this.ForEach(d => d.Value.DisposeUnsafe());
      Clear();
    }

    public Quaneren.Core.Nesting.Nest Nest { get; }
    public ReadOnlyCollection<Quaneren.Core.Nesting.Pattern.Copy> Selected { get; }
    public ReadOnlyCollection<Quaneren.Core.Nesting.Pattern.Copy> Unselected { get; }
    /// <summary>
    /// Scans every visual on each enumeration.
    /// </summary>
    public IEnumerable<Quaneren.Core.Nesting.Pattern.Copy> VirtuallySelected => _dictionary.Where(e => e.Value.IsVirtuallySelected).Select(p => p.Key);

    public IEnumerator<KeyValuePair<Quaneren.Core.Nesting.Pattern.Copy, CopyVisual>> GetEnumerator() {
      return _dictionary.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    public event Action<Quaneren.Core.Nesting.Pattern.Copy> IsSelectedChanged;

    protected virtual void Visual_IsSelectedChanged(object sender, EventArgs e) {
      // Only CopyVisual senders are expected. Any other sender throws on the cast.
      var visual = (CopyVisual) sender;
      var copy = visual.Copy;
      if (visual.IsSelected) {
        _selected.Add(copy);
        _unselected.Remove(copy);
      }
      else {
        _unselected.Add(copy);
        _selected.Remove(copy);
      }

      IsSelectedChanged?.Invoke(copy);
    }

    private void SetupNewItem(Quaneren.Core.Nesting.Pattern.Copy copy) {
      // Requires the visual to be in the inner dictionary already, so callers add first.
      var visual = _dictionary[copy];
      if (visual.IsSelected) {
        _selected.Add(copy);
      }
      else {
        _unselected.Add(copy);
      }

      visual.IsSelectedChanged += Visual_IsSelectedChanged;
    }

    private void CleanupOldItem(Quaneren.Core.Nesting.Pattern.Copy copy) {
      // Does nothing for a key that is not present, so removing a missing copy returns false.
      if (!_dictionary.TryGetValue(copy, out var visual)) {
        return;
      }

      visual.IsSelectedChanged -= Visual_IsSelectedChanged;
      _selected.Remove(copy);
      _unselected.Remove(copy);
    }

    #region IDictionary and mapping to private _dictionary

    public void Add(KeyValuePair<Quaneren.Core.Nesting.Pattern.Copy, CopyVisual> item) {
      // A duplicate key throws here, before SetupNewItem, so the lists stay unchanged.
      _dictionary.Add(item.Key, item.Value);
      SetupNewItem(item.Key);
    }

    public void AddRange(CopyVisualDictionary dictionary) {
      foreach (var item in dictionary) {
        Add(item);
      }
    }

    public void AddRange(IEnumerable<CopyVisual> visuals) {
      foreach (var visual in visuals) {
        Add(visual.Copy, visual);
      }
    }

    public void Clear() {
      foreach (var key in _dictionary.Keys) {
        CleanupOldItem(key);
      }

      _dictionary.Clear();
      _selected.Clear();
      _unselected.Clear();
    }

    public bool Contains(KeyValuePair<Quaneren.Core.Nesting.Pattern.Copy, CopyVisual> item) {
      return _dictionary.Contains(item);
    }

    public void CopyTo(KeyValuePair<Quaneren.Core.Nesting.Pattern.Copy, CopyVisual>[] array, int arrayIndex) {
      ((ICollection<KeyValuePair<Quaneren.Core.Nesting.Pattern.Copy, CopyVisual>>) _dictionary).CopyTo(array, arrayIndex);
    }

    public bool Remove(KeyValuePair<Quaneren.Core.Nesting.Pattern.Copy, CopyVisual> item) {
      // Cleanup runs first because it needs the stored visual to unsubscribe. Removal matches by
      // key only and ignores the pair's value.
      CleanupOldItem(item.Key);
      return _dictionary.Remove(item.Key);
    }

    public int Count => _dictionary.Count;
    public bool IsReadOnly => false;
    public bool ContainsKey(Quaneren.Core.Nesting.Pattern.Copy key) {
      return _dictionary.ContainsKey(key);
    }

    public void Add(Quaneren.Core.Nesting.Pattern.Copy key, CopyVisual value) {
      _dictionary.Add(key, value);
      SetupNewItem(key);
    }

    public bool Remove(Quaneren.Core.Nesting.Pattern.Copy key) {
      CleanupOldItem(key);
      return _dictionary.Remove(key);
    }

    public bool TryGetValue(Quaneren.Core.Nesting.Pattern.Copy key, out CopyVisual value) {
      return _dictionary.TryGetValue(key, out value);
    }

    public CopyVisual this[Quaneren.Core.Nesting.Pattern.Copy key] {
      get => _dictionary[key];
      // The setter replaces the visual and moves event subscriptions and the selection lists to it.
      set {
        // For a new key, cleanup finds nothing and SetupNewItem simply adds it.
        CleanupOldItem(key);
        _dictionary[key] = value;
        SetupNewItem(key);
      }
    }

    /// <summary>
    /// These are live views of the inner dictionary, so edits made through them bypass the
    /// selection lists.
    /// </summary>
    public ICollection<Quaneren.Core.Nesting.Pattern.Copy> Keys => _dictionary.Keys;

    public ICollection<CopyVisual> Values => _dictionary.Values;

    #endregion

    public IEnumerable<RenderDescription> AllRenderDescriptions =>
        _dictionary.Values.SelectMany(v => v.RenderDescriptions);

    /// <summary>Gets a list of copies currently selected.  If copies have been added for placement as a virtual selection, give those instead.</summary>
    public List<Quaneren.Core.Nesting.Pattern.Copy> GetRealOrVirtualSelected() => !VirtuallySelected.Any() ? Selected.ToList() : VirtuallySelected.ToList();

  }
}
