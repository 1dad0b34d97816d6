/*
 * Keys pattern visuals by their pattern's PersistentId and keeps the base class's selected and
 * unselected pattern collections in step with each visual. SetupNewItem sorts a newly stored
 * visual's pattern into one of those collections and subscribes a handler to its IsSelectedChanged
 * event. Pattern-keyed overloads translate to the Guid key. GetRealOrVirtualSelected lets callers
 * act on a virtual selection first and fall back to the real one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;

namespace Quaneren.Presentation.Project
{
    public class PatternVisualDictionary : SelectableVisualDictionary<Pattern, Guid, PatternVisual>
    {
        public PatternVisualDictionary()
        {

        }

        public PatternVisualDictionary(IEnumerable<PatternVisual> visuals)
            : this()
        {
            foreach (var visual in visuals)
                Add(visual.Pattern.PersistentId, visual);
        }

        public PatternVisualDictionary(PatternVisualDictionary dictionary, bool isReadOnly = false)
            : base (dictionary, isReadOnly)
        {

        }

        protected override void SetupNewItem(Pattern pattern)
        {
            // Expects the visual to be stored under the pattern's PersistentId already; which
            // collection the pattern joins depends on the visual's selection at that moment.
            var visual = _dictionary[pattern.PersistentId];
            if (visual.IsSelected)
                _selected.Add(pattern);
            else 
                _unselected.Add(pattern);

            visual.IsSelectedChanged += Visual_IsSelectedChanged;
        }

        #region Overload insert and remove functions

        public void AddRange(PatternVisualDictionary dictionary)
        {
            // Entries are added as key/value pairs, keeping the keys from the source dictionary.
            foreach (var kvp in dictionary)
                Add(kvp);
        }

        public void AddRange(IEnumerable<PatternVisual> visuals)
        {
            foreach (var visual in visuals)
                Add(visual.Pattern.PersistentId, visual);
        }

        public bool ContainsKey(Pattern key) => _dictionary.ContainsKey(key.PersistentId);
        public bool Remove(Pattern key) => Remove(key.PersistentId);

        public void RemoveRange(IEnumerable<Pattern> patterns)
        {
            foreach (var item in patterns)
                Remove(item.PersistentId);
        }

        #endregion

        public PatternVisual this[Pattern key]
        {
            get => _dictionary[key.PersistentId];
            // Replaces through Remove and Add, so the selection lists and the event subscription are updated.
            set
            {
                Remove(key.PersistentId);
                Add(key.PersistentId, value);
            }
        }

        public IEnumerable<Pattern> Patterns => _dictionary.Values.Select(p => p.Pattern);

        /// <summary>
        /// Builds a separate snapshot keyed from each visual's pattern, so entries added or removed
        /// here later are not reflected in it.
        /// </summary>
        public ReadOnlyDictionary<Guid, PatternVisual> ToReadOnly() => new ReadOnlyDictionary<Guid, PatternVisual>(this.ToDictionary(p => p.Value.Pattern.PersistentId, p => p.Value));

        /// <summary>
        /// Evaluated on each enumeration, so it reflects the visuals' current virtual flags.
        /// </summary>
        public IEnumerable<Pattern> VirtuallySelected => from e in _dictionary where e.Value.IsVirtuallySelected select e.Value.Pattern;

        public void UpdateSelectionReferences(IEnumerable<Pattern> patterns)
        {
            foreach (var pattern in patterns)
            {
                // Replaces the stored Pattern instance with the passed one when their
                // PersistentIds match, keeping it in the same collection; patterns found in
                // neither collection are ignored.
                var location = _selected.FirstOrDefault(p => p.PersistentId == pattern.PersistentId);
                if (location != null)
                {
                    _selected.Remove(location);
                    _selected.Add(pattern);
                }
                else
                {
                    location = _unselected.FirstOrDefault(p => p.PersistentId == pattern.PersistentId);
                    if (location != null)
                    {
                        _unselected.Remove(location);
                        _unselected.Add(pattern);
                    }
                }
            }
        }

        protected override Guid GetKey(Pattern model) => model.PersistentId;
        protected override Pattern GetModel(PatternVisual visual) => visual.Pattern;

        /// <summary>
        /// Flattens the render descriptions of every stored visual into one sequence.
        /// </summary>
        public IEnumerable<RenderDescription> AllRenderDescriptions => this.SelectMany(i => ((VisualResource)i.Value).RenderDescriptions);

        public List<Pattern> GetRealOrVirtualSelected()
        {
            // Virtual selection takes priority: with A virtually selected and B and C selected,
            // the result is [A]. The real selections are returned only when nothing is virtually
            // selected.
            return VirtuallySelected.Any() ? VirtuallySelected.ToList() : Selected.ToList();
        }
    }
}
