/*
 * Maps template patterns to their visuals and keeps two derived lists, one of selected patterns
 * and one of unselected patterns. The lists stay in step by subscribing to each visual's
 * IsSelectedChanged as it is added and unsubscribing when it is removed or cleared. Every change
 * is re-published as IsSelectedChanged with the pattern. Dispose additionally disposes every
 * visual, while Clear and Remove leave the visuals to the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Templates.Engine;
namespace Plugin.Templates.UI.Presentation.Visuals
{
    /// <summary>
    /// Each key appears in exactly one of _selected and _unselected while it is in the dictionary.
    /// </summary>
    public class TemplatePatternVisualDictionary : IDictionary<TemplatePattern, TemplatePatternVisual>, IDisposable
    {
        public TemplatePatternVisualDictionary()
        {
            _selected = new List<TemplatePattern>();
            // The read-only wrappers are live views, so they reflect later list changes without
            // being recreated.
            _selectedReadOnly = new ReadOnlyCollection<TemplatePattern>(_selected);

            _unselected = new List<TemplatePattern>();
            _unselectedReadOnly = new ReadOnlyCollection<TemplatePattern>(_unselected);
        }

        /// <summary>
        /// A duplicate pattern makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public TemplatePatternVisualDictionary(IEnumerable<TemplatePatternVisual> visuals) : this()
        {
            foreach (var visual in visuals)
            {
                Add(visual.Pattern, visual);
            }
        }

        /// <summary>
        /// The visuals are shared, so both dictionaries end up subscribed to the same visuals'
        /// events.
        /// </summary>
        public TemplatePatternVisualDictionary(TemplatePatternVisualDictionary dictionary) : this()
        {
            AddRange(dictionary);
        }

        public ReadOnlyCollection<TemplatePattern> Selected
        {
            get { return _selectedReadOnly; }
        }

        public ReadOnlyCollection<TemplatePattern> Unselected
        {
            get { return _unselectedReadOnly; }
        }

        public IEnumerator<KeyValuePair<TemplatePattern, TemplatePatternVisual>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Raised after both lists have been updated, so handlers see the new partition.
        /// </summary>
        public event Action<TemplatePattern> IsSelectedChanged;
        private void OnIsSelectedChanged(TemplatePattern pattern)
        {
            var handler = IsSelectedChanged;
            handler?.Invoke(pattern);
        }

        /// <summary>
        /// Moves the pattern between lists according to the visual's current IsSelected. List.Add
        /// does not check for duplicates, so the visual is expected to raise the event only when
        /// the flag actually changes.
        /// </summary>
        protected virtual void Visual_IsSelectedChanged(object sender, EventArgs e)
        {
            var visual = (TemplatePatternVisual) sender;
            var pattern = visual.Pattern;
            if (visual.IsSelected)
            {
                _selected.Add(pattern);
                _unselected.Remove(pattern);
            }
            else
            {
                _unselected.Add(pattern);
                _selected.Remove(pattern);
            }
            OnIsSelectedChanged(pattern);
        }

        /// <summary>
        /// Must run after the visual is stored, because it reads it back from _dictionary.
        /// </summary>
        private void SetupNewItem(TemplatePattern pattern)
        {
            var visual = _dictionary[pattern];
            if (visual.IsSelected)
                _selected.Add(pattern);
            else
                _unselected.Add(pattern);
            visual.IsSelectedChanged += Visual_IsSelectedChanged;
        }

        /// <summary>
        /// Must run before the key is removed from _dictionary, since it looks the visual up; a
        /// missing key throws KeyNotFoundException.
        /// </summary>
        private void UnregisterSelectionEvent(TemplatePattern pattern)
        {
            _dictionary[pattern].IsSelectedChanged -= Visual_IsSelectedChanged;
            _selected.Remove(pattern);
            _unselected.Remove(pattern);
        }

        public void Add(KeyValuePair<TemplatePattern, TemplatePatternVisual> item)
        {
            _dictionary.Add(item.Key, item.Value);
            SetupNewItem(item.Key);
        }

        public void AddRange(TemplatePatternVisualDictionary dictionary)
        {
            foreach (var item in dictionary)
            {
                Add(item);
            }
        }

        public void AddRange(IEnumerable<TemplatePatternVisual> visuals)
        {
            foreach (var visual in visuals)
            {
                Add(visual.Pattern, visual);
            }
        }

        /// <summary>
        /// Unsubscribes, then disposes each visual, then empties the map; the instance remains
        /// usable afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (var pattern in _dictionary.Keys)
            {
                UnregisterSelectionEvent(pattern);
            }
            _dictionary.ForEach(i => i.Value.Dispose());
            _dictionary.Clear();
        }

        /// <summary>
        /// Unlike Dispose, the visuals are not disposed; the caller keeps ownership of them.
        /// </summary>
        public void Clear()
        {
            foreach (var pattern in _dictionary.Keys)
            {
                UnregisterSelectionEvent(pattern);
            }
            _dictionary.Clear();
        }

        public bool Contains(KeyValuePair<TemplatePattern, TemplatePatternVisual> item)
        {
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<TemplatePattern, TemplatePatternVisual>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TemplatePattern, TemplatePatternVisual>>) _dictionary).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes by key alone; item.Value is not compared.
        /// </summary>
        public bool Remove(KeyValuePair<TemplatePattern, TemplatePatternVisual> item)
        {
            UnregisterSelectionEvent(item.Key);
            return _dictionary.Remove(item.Key);
        }

        public int Count
        {
            get { return _dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool ContainsKey(TemplatePattern key)
        {
            return _dictionary.ContainsKey(key);
        }

        public void Add(TemplatePattern key, TemplatePatternVisual value)
        {
            _dictionary.Add(key, value);
            SetupNewItem(key);
        }

        public bool Remove(TemplatePattern key)
        {
            // The handler is unregistered before removal, so an absent key throws instead of
            // returning false.
            UnregisterSelectionEvent(key);
            return _dictionary.Remove(key);
        }

        public void RemoveRange(IEnumerable<TemplatePattern> patterns)
        {
            foreach (var pattern in patterns)
            {
                Remove(pattern);
            }
        }

        public bool TryGetValue(TemplatePattern key, out TemplatePatternVisual value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// The setter moves the event handler to the new visual and updates the selection lists,
        /// like Remove followed by Add.
        /// </summary>
        public TemplatePatternVisual this[TemplatePattern key]
        {
            get { return _dictionary[key]; }
            set
            {
                // For a new key this acts as a plain Add.
                if (_dictionary.ContainsKey(key))
                    UnregisterSelectionEvent(key);
                _dictionary[key] = value;
                SetupNewItem(key);
            }
        }

        public ICollection<TemplatePattern> Keys
        {
            get { return _dictionary.Keys; }
        }

        public ICollection<TemplatePatternVisual> Values
        {
            get { return _dictionary.Values; }
        }

        /// <summary>
        /// Returns a snapshot copy; later changes to this dictionary do not show through.
        /// </summary>
        public ReadOnlyDictionary<TemplatePattern, TemplatePatternVisual> ToReadOnly()
        {
            return new ReadOnlyDictionary<TemplatePattern, TemplatePatternVisual>(this.ToDictionary(p => p.Key, p => p.Value));
        }

        private readonly Dictionary<TemplatePattern, TemplatePatternVisual> _dictionary = new Dictionary<TemplatePattern, TemplatePatternVisual>();
        /// <summary>
        /// Patterns are appended as they are added or become selected, so the order follows those
        /// events.
        /// </summary>
        private readonly List<TemplatePattern> _selected;
        private readonly List<TemplatePattern> _unselected;
        private readonly ReadOnlyCollection<TemplatePattern> _selectedReadOnly;
        private readonly ReadOnlyCollection<TemplatePattern> _unselectedReadOnly;
    }
}
