/*
 * A dictionary of render descriptions keyed by arbitrary objects, backed by a private Dictionary.
 * Duplicate keys throw on Add and in the constructor, while the indexer overwrites. The pair-based
 * Contains and Remove look only at the key and ignore the value. OfName runs an action on a
 * description only when its key is present.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
	public class NamedRenderDescriptions : IDictionary<Object, RenderDescription>
	{
		private readonly Dictionary<Object, RenderDescription> _dictionary = new Dictionary<Object, RenderDescription>();

		public NamedRenderDescriptions()
		{
		}

		public NamedRenderDescriptions(IEnumerable<KeyValuePair<Object, RenderDescription>> items)
		{
			foreach (KeyValuePair<Object, RenderDescription> item in items)
			{
				// A repeated key in the input throws ArgumentException and stops the copy partway.
				_dictionary.Add(item.Key, item.Value);
			}
		}

		public IEnumerator<KeyValuePair<Object, RenderDescription>> GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(KeyValuePair<Object, RenderDescription> item)
		{
			_dictionary.Add(item.Key, item.Value);
		}

		public void Clear()
		{
			_dictionary.Clear();
		}

		public bool Contains(KeyValuePair<Object, RenderDescription> item)
		{
			// Only the key is checked, so a pair with the same key but a different description
			// still counts as present.
			return _dictionary.ContainsKey(item.Key);
		}

		public void CopyTo(KeyValuePair<Object, RenderDescription>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<Object, RenderDescription>>)_dictionary).CopyTo(array, arrayIndex);
		}

		public bool Remove(KeyValuePair<Object, RenderDescription> item)
		{
			// Removes the entry by key even when the stored description differs from item.Value.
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

		public bool ContainsKey(Object key)
		{
			return _dictionary.ContainsKey(key);
		}

		public void Add(Object key, RenderDescription value)
		{
			_dictionary.Add(key, value);
		}

		public bool Remove(Object key)
		{
			return _dictionary.Remove(key);
		}

		public bool TryGetValue(Object key, out RenderDescription value)
		{
			return _dictionary.TryGetValue(key, out value);
		}

		public RenderDescription this[Object key]
		{
			get { return _dictionary[key]; }
			set { _dictionary[key] = value; }
		}

		public ICollection<Object> Keys
		{
			get { return _dictionary.Keys; }
		}

		public ICollection<RenderDescription> Values
		{
			get { return _dictionary.Values; }
		}

		public void OfName(Object key, Action<RenderDescription> action)
		{
			// A missing key silently skips the action.
			if (!_dictionary.ContainsKey(key))
			{
				return;
			}
			action(_dictionary[key]);
		}
	}
}
