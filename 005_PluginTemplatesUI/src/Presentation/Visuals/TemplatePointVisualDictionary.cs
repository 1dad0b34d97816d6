/*
 * Keeps template point visuals keyed by their TemplatePoint, passing most operations straight to
 * an inner Dictionary. On top of that it adds range helpers, a read-only snapshot and bulk
 * disposal. Visuals given as a sequence are keyed by their own Point, while copies taken from
 * another dictionary keep the source keys. Dispose disposes each visual before clearing, whereas
 * Clear and the Remove methods only drop entries.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using SharpDX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Templates.Engine;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public class TemplatePointVisualDictionary : IDictionary<TemplatePoint, TemplatePointVisual>,
        IReadOnlyDictionary<TemplatePoint, TemplatePointVisual>, IDisposable
    {
        private readonly Dictionary<TemplatePoint, TemplatePointVisual> _dictionary = new Dictionary<TemplatePoint, TemplatePointVisual>();

        public TemplatePointVisualDictionary()
        {
        }

        /// <summary>
        /// Each visual is keyed by its Point, so two visuals for the same point make Add throw, as
        /// Dictionary.Add does for a duplicate key.
        /// </summary>
        public TemplatePointVisualDictionary(IEnumerable<TemplatePointVisual> visuals) : this()
        {
            foreach (var visual in visuals)
            {
                Add(visual.Point, visual);
            }
        }

        /// <summary>
        /// The source dictionary's visual instances are shared, not copied. Disposing either
        /// dictionary therefore disposes visuals the other still holds.
        /// </summary>
        public TemplatePointVisualDictionary(TemplatePointVisualDictionary dictionary) : this()
        {
            AddRange(dictionary);
        }

        /// <summary>
        /// Unlike the copy constructor, this builds a new visual for each entry through the
        /// resource constructor. Editor, tool map, point and state are kept and the given transform
        /// is applied. The source key is reused even if it differs from visual.Point.
        /// </summary>
        public TemplatePointVisualDictionary(TemplatePointVisualDictionary dictionary, Matrix3x2 transform) : this()
        {
            foreach (var pair in dictionary)
            {
                var visual = pair.Value;
                Add(pair.Key, new TemplatePointVisual(visual.Editor, visual.ToolMap, visual.Point, visual, transform, visual.State));
            }
        }

        public IEnumerator<KeyValuePair<TemplatePoint, TemplatePointVisual>> GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<TemplatePoint, TemplatePointVisual> item)
        {
            _dictionary.Add(item.Key, item.Value);
        }

        public void AddRange(TemplatePointVisualDictionary dictionary)
        {
            foreach (var item in dictionary)
            {
                Add(item);
            }
        }

        public void AddRange(IEnumerable<TemplatePointVisual> visuals)
        {
            foreach (var visual in visuals)
            {
                Add(visual.Point, visual);
            }
        }

        public void Dispose()
        {
            // Visuals are disposed before the entries are cleared, so any other holder of the same
            // instances is left with disposed visuals.
            _dictionary.ForEach(i => i.Value.Dispose());
            _dictionary.Clear();
        }

        public void Clear()
        {
            _dictionary.Clear();
        }

        public bool Contains(KeyValuePair<TemplatePoint, TemplatePointVisual> item)
        {
            // Returns true only when the key is present and its stored visual equals the given
            // one, not merely on a matching key.
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<TemplatePoint, TemplatePointVisual>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TemplatePoint, TemplatePointVisual>>)_dictionary).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes by key alone and ignores the value in the pair, unlike Contains.
        /// </summary>
        public bool Remove(KeyValuePair<TemplatePoint, TemplatePointVisual> item)
        {
            return _dictionary.Remove(item.Key);
        }

        public int Count => _dictionary.Count;

        public bool IsReadOnly => false;

        public bool ContainsKey(TemplatePoint key)
        {
            return _dictionary.ContainsKey(key);
        }

        public void Add(TemplatePoint key, TemplatePointVisual value)
        {
            _dictionary.Add(key, value);
        }

        public bool Remove(TemplatePoint key)
        {
            return _dictionary.Remove(key);
        }

        /// <summary>
        /// Points that are not in the dictionary are skipped, since Remove just returns false for
        /// them.
        /// </summary>
        public void RemoveRange(IEnumerable<TemplatePoint> points)
        {
            foreach (var point in points)
            {
                Remove(point);
            }
        }

        public bool TryGetValue(TemplatePoint key, out TemplatePointVisual value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public TemplatePointVisual this[TemplatePoint key]
        {
            get { return _dictionary[key]; }
            // The setter adds or replaces an entry without disposing any visual it replaces.
            set { _dictionary[key] = value; }
        }

        IEnumerable<TemplatePoint> IReadOnlyDictionary<TemplatePoint, TemplatePointVisual>.Keys => Keys;

        IEnumerable<TemplatePointVisual> IReadOnlyDictionary<TemplatePoint, TemplatePointVisual>.Values => Values;

        public ICollection<TemplatePoint> Keys => _dictionary.Keys;

        public ICollection<TemplatePointVisual> Values => _dictionary.Values;

        /// <summary>
        /// The current entries are copied into a new dictionary first, so later changes here do not
        /// show in the returned view. The visuals themselves are still shared.
        /// </summary>
        public ReadOnlyDictionary<TemplatePoint, TemplatePointVisual> ToReadOnly()
        {
            return new ReadOnlyDictionary<TemplatePoint, TemplatePointVisual>(
                this.ToDictionary(p => p.Key, p => p.Value));
        }
    }
}
