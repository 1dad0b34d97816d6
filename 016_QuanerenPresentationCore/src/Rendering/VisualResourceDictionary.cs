/*
 * Implements IDictionary with object keys and VisualResource values, passing every member to one
 * inner Dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Presentation.Core.Rendering {
    public class VisualResourceDictionary : IDictionary<object, VisualResource> {
        /// <summary>
        /// Keys are compared with their own Equals and GetHashCode, so two distinct objects that
        /// compare equal are the same key.
        /// </summary>
        private readonly Dictionary<object, VisualResource> _dictionary = new Dictionary<object, VisualResource>();

        public IEnumerator<KeyValuePair<object, VisualResource>> GetEnumerator() {
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// A key that is already present makes Dictionary.Add throw, here as in the key and value
        /// overload.
        /// </summary>
        public void Add(KeyValuePair<object, VisualResource> item) {
            _dictionary.Add(item.Key, item.Value);
        }

        public void Clear() {
            _dictionary.Clear();
        }

        public bool Contains(KeyValuePair<object, VisualResource> item) {
            // This resolves to LINQ's Enumerable.Contains, a linear scan that matches on both key
            // and value, so a pair whose key exists with another value returns false.
            return _dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<object, VisualResource>[] array, int arrayIndex) {
            ((ICollection<KeyValuePair<object, VisualResource>>) _dictionary).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Only the key is used: removing (k, b) when the dictionary holds (k, a) still removes k
        /// and returns true.
        /// </summary>
        public bool Remove(KeyValuePair<object, VisualResource> item) {
            return _dictionary.Remove(item.Key);
        }


        public int Count => _dictionary.Count;
        public bool IsReadOnly => false;
        public bool ContainsKey(object key) {
            return _dictionary.ContainsKey(key);
        }

        public void Add(object key, VisualResource value) {
            _dictionary.Add(key, value);
        }

        public bool Remove(object key) {
            return _dictionary.Remove(key);
        }

        public bool TryGetValue(object key, out VisualResource value) {
            return _dictionary.TryGetValue(key, out value);
        }

        public VisualResource this[object key]
        {
            // The getter throws KeyNotFoundException for a missing key, while the setter adds a
            // missing key or overwrites an existing one.
            get => _dictionary[key];
            set => _dictionary[key] = value;
        }

        public ICollection<object> Keys => _dictionary.Keys;
        public ICollection<VisualResource> Values => _dictionary.Values;
    }
}
