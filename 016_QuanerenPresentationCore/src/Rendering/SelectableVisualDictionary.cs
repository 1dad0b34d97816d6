/*
 * Wraps a dictionary of disposable, selectable visuals and keeps lists of the models whose visuals
 * are selected or unselected. Subclasses map models to keys and visuals to models and set up each
 * added item. Visual_IsSelectedChanged then moves a visual's model between the two lists and
 * raises IsSelectedChanged. Removal goes through UnregisterSelectionEvent, which unhooks the
 * handler and drops the model from every list; PrepareRemoval can hide models from Selected and
 * Unselected before that happens. A read-only instance silently ignores every mutating call,
 * Dispose included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using EventHandler = System.EventHandler;

namespace Quaneren.Presentation.Core.Rendering
{
    public abstract class SelectableVisualDictionary<TModel, TKey, TVisual> :
        IDictionary<TKey, TVisual>, IDisposable where TVisual : IDisposable, ISelectableVisual
    {
        protected abstract TKey GetKey(TModel model);

        protected abstract TModel GetModel(TVisual visual);
        protected abstract void SetupNewItem(TModel item);

        protected readonly Dictionary<TKey, TVisual> _dictionary = new Dictionary<TKey, TVisual>();
        /// <summary>
        /// Holds models marked by PrepareRemoval. They stay in the selection lists but are filtered
        /// out of Selected and Unselected until they are unregistered.
        /// </summary>
        protected readonly List<TModel> _itemsWaitingRemoval = new List<TModel>();

        protected readonly List<TModel> _selected;
        protected readonly List<TModel> _unselected;

        protected SelectableVisualDictionary()
        {
            _selected = new List<TModel>();
            _unselected = new List<TModel>();
        }

        /// <summary>
        /// Entries are copied before IsReadOnly is set, because AddRange does nothing on a
        /// read-only instance.
        /// </summary>
        protected SelectableVisualDictionary(SelectableVisualDictionary<TModel, TKey, TVisual> dictionary, bool isReadOnly = false) : this()
        {
            AddRange(dictionary);
            IsReadOnly = isReadOnly;
        }

        public int Count => _dictionary.Count;
        public bool IsReadOnly { get; }

        public event Action<TModel> IsSelectedChanged;

        /// <summary>
        /// Each read builds a new list, so later selection changes do not alter a list already
        /// returned.
        /// </summary>
        public IReadOnlyList<TModel> Selected => _selected.Except(_itemsWaitingRemoval).ToList();
        public IReadOnlyList<TModel> Unselected => _unselected.Except(_itemsWaitingRemoval).ToList();

        /// <summary>
        /// Set on each selection. Deselecting leaves it pointing at the last selected model.
        /// </summary>
        public TModel LastSelected { get; protected set; }

        /// <summary>
        /// Called before a visual leaves the dictionary, so its model no longer appears in the
        /// selected, unselected or pending-removal list.
        /// </summary>
        protected void UnregisterSelectionEvent(TVisual visual)
        {
            visual.IsSelectedChanged -= Visual_IsSelectedChanged;
            var model = GetModel(visual);
            _selected.Remove(model);
            _unselected.Remove(model);
            _itemsWaitingRemoval.Remove(model);
        }

        /// <summary>
        /// Puts the model into the list that matches the visual's state, adding it at most once,
        /// and takes it out of the other. The event fires for both selection and deselection.
        /// </summary>
        protected virtual void Visual_IsSelectedChanged(object sender, EventArgs e)
        {
            var visual = (TVisual)sender;
            var model = GetModel(visual);
            if (visual.IsSelected)
            {
                if (!_selected.Contains(model))
                {
                    _selected.Add(model);
                }

                _unselected.Remove(model);
                LastSelected = model;
            }
            else
            {
                if (!_unselected.Contains(model))
                {
                    _unselected.Add(model);
                }

                _selected.Remove(model);
            }

            IsSelectedChanged?.Invoke(model);
        }

        public IEnumerator<KeyValuePair<TKey, TVisual>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<TKey, TVisual> item)
        {
            if (IsReadOnly)
            {
                return;
            }

            // Dictionary.Add throws on a duplicate key, and SetupNewItem is then not called.
            _dictionary.Add(item.Key, item.Value);
            SetupNewItem(GetModel(item.Value));
        }

        public void AddRange(SelectableVisualDictionary<TModel, TKey, TVisual> dictionary)
        {
            if (IsReadOnly)
            {
                return;
            }

            foreach (var item in dictionary)
            {
                Add(item);
            }
        }

        public void Clear()
        {
            if (IsReadOnly)
            {
                return;
            }

            // Unregistering each visual first takes its model out of the selection lists. The
            // visuals themselves are not disposed here.
            foreach (var visual in _dictionary.Values)
            {
                UnregisterSelectionEvent(visual);
            }

            _dictionary.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TVisual> item)
        {
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, TVisual>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TVisual>>)_dictionary).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<TKey, TVisual> item)
        {
            if (IsReadOnly)
            {
                return false;
            }

            // The visual carried in item is unregistered, and the entry is removed by its key.
            UnregisterSelectionEvent(item.Value);
            return _dictionary.Remove(item.Key);
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public void Add(TKey key, TVisual value)
        {
            if (IsReadOnly)
            {
                return;
            }

            _dictionary.Add(key, value);
            SetupNewItem(GetModel(value));
        }

        public bool Remove(TKey key)
        {
            // A missing key returns false without touching the selection lists.
            if (IsReadOnly || !_dictionary.ContainsKey(key))
            {
                return false;
            }

            UnregisterSelectionEvent(_dictionary[key]);
            return _dictionary.Remove(key);
        }

        public void RemoveRange(IEnumerable<TKey> entities)
        {
            if (IsReadOnly)
            {
                return;
            }

            // Missing keys are passed over, since Remove returns false for them.
            foreach (var item in entities)
            {
                Remove(item);
            }
        }

        public bool TryGetValue(TKey key, out TVisual value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public TVisual this[TKey key]
        {
            get => _dictionary[key];
            set
            {
                if (IsReadOnly)
                {
                    return;
                }

                // Replaces through Remove and Add, so the old visual is unregistered and the new one set up.
                Remove(key);
                Add(key, value);
            }
        }

        public ICollection<TKey> Keys => _dictionary.Keys;
        public ICollection<TVisual> Values => _dictionary.Values;

        public void PrepareRemoval(IEnumerable<TModel> items)
        {
            if (IsReadOnly)
            {
                return;
            }

            // The local iterator keeps only models whose key is present. AddRange runs it at once,
            // so later changes to items have no effect.
            _itemsWaitingRemoval.AddRange(IteratorMethod());

            IEnumerable<TModel> IteratorMethod()
            {
                foreach (var item in items)
                {
                    if (ContainsKey(GetKey(item)))
                    {
                        yield return item;
                    }
                }

            }
        }

        public void Dispose()
        {
            if (IsReadOnly)
            {
                return;
            }

            // Visuals are unhooked before they are disposed, and then the dictionary is emptied.
            foreach (var visual in _dictionary.Values)
            {
                UnregisterSelectionEvent(visual);
            }

            _dictionary.ForEach(i => i.Value.Dispose());
            _dictionary.Clear();
        }
    }
}
