/*
 * Caches Direct2D bitmaps per render target and per bitmap element, creating each one from a WIC
 * bitmap on its first request. Reference elements get their WIC bitmap from a registry of named
 * sources, while other elements supply their own. The class owns both layers: Dispose disposes
 * every registered WIC source and every cached Direct2D bitmap. Remove(key) disposes that target's
 * bitmaps, whereas Clear only drops the entries.
 */
using SharpDX.Direct2D1;
using System;
using System.Collections;
using System.Collections.Generic;
using Quaneren.Core;
using SharpDX;
using Bitmap = SharpDX.Direct2D1.Bitmap;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
	public class RenderTargetBitmapDictionary : IDictionary<RenderTarget, BitmapElementMap>, IDisposable
	{
		private readonly Dictionary<RenderTarget, BitmapElementMap> _dictionary = new Dictionary<RenderTarget, BitmapElementMap>();

		/// <summary>
		/// The named WIC sources are owned here and are disposed on removal by default, on
		/// ClearWicBitmapSources and on Dispose.
		/// </summary>
		private readonly Dictionary<String, SharpDX.WIC.Bitmap> _wicBitmapSources = new Dictionary<string, SharpDX.WIC.Bitmap>();

		public void AddWicBitmapSource(String name, SharpDX.WIC.Bitmap bitmapSource)
		{
			// The first registration of a name wins; a later bitmap under the same name is not
			// stored, and the caller still owns it.
			if (_wicBitmapSources.ContainsKey(name))
			{
				return;
			}
			_wicBitmapSources.Add(name, bitmapSource);
		}

		public void RemoveWicBitmapSource(String name, bool disposeWicBitmap = true)
		{
			if (!_wicBitmapSources.ContainsKey(name))
			{
				return;
			}
			// Passing false removes the entry but leaves the bitmap usable by the caller.
			if (disposeWicBitmap)
			{
				_wicBitmapSources[name].Dispose();
			}
			_wicBitmapSources.Remove(name);
		}

		public void ClearWicBitmapSources()
		{
			foreach (KeyValuePair<String, SharpDX.WIC.Bitmap> pair in _wicBitmapSources)
			{
				pair.Value.Dispose();
			}
			_wicBitmapSources.Clear();
		}

		public Size2 GetWicBitmapSourceSize(String name)
		{
			if (!_wicBitmapSources.ContainsKey(name))
			{
				// An unknown name reports a zero size rather than throwing.
				return Size2.Zero;
			}
			return _wicBitmapSources[name].Size;
		}

		private SharpDX.WIC.Bitmap GetWicBitmap(BitmapElement element)
		{
			if (element.IsReference)
			{
				// A reference whose name is not registered yields null.
				if (_wicBitmapSources.ContainsKey(element.ReferenceName))
				{
					return _wicBitmapSources[element.ReferenceName];
				}
				return null;
			}
			return element.WicBitmap;
		}

		public Bitmap GetBitmap(RenderTarget renderTarget, BitmapElement element)
		{
			// Return an existing direct2d bitmap if we already have one.
			if (_dictionary.ContainsKey(renderTarget) && _dictionary[renderTarget].ContainsKey(element))
			{
				return _dictionary[renderTarget][element];
			}

			// Reached only on a cache miss for this target and element pair.
			SharpDX.WIC.Bitmap wicBitmap = GetWicBitmap(element);
			if (wicBitmap == null)
			{
				// Nothing is cached on failure, so the same element can succeed once its source
				// name is registered.
				return null;
			}

			// Each bitmap is created against a specific render target, which is why the cache is
			// kept per target.
			Bitmap d2dBitmap = Bitmap.FromWicBitmap(renderTarget, wicBitmap);
			if (d2dBitmap == null)
			{
				return null;
			}

			if (!_dictionary.ContainsKey(renderTarget))
			{
				// The first bitmap for a new target creates that target's map.
				_dictionary.Add(renderTarget, new BitmapElementMap { { element, d2dBitmap } });
			}
			else if (!_dictionary[renderTarget].ContainsKey(element))
			{
				_dictionary[renderTarget].Add(element, d2dBitmap);
			}
			return d2dBitmap;
		}

		public void DisposeElement(BitmapElement element)
		{
			// Disposes and drops the element's bitmap from every target's map. Only the inner maps
			// change, so enumerating the outer dictionary stays valid.
			foreach (KeyValuePair<RenderTarget, BitmapElementMap> pair in _dictionary)
			{
				BitmapElementMap map = pair.Value;
				if (!map.ContainsKey(element))
				{
					continue;
				}
				map[element].Dispose();
				map.Remove(element);
			}
		}

		#region IDictionary Methods
		/// <summary>
		/// Returns IEnumerator for iterating over the collection.
		/// </summary>
		/// <returns>Returns IEnumerator for iterating</returns>
		public IEnumerator<KeyValuePair<RenderTarget, BitmapElementMap>> GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}

		public void Add(KeyValuePair<RenderTarget, BitmapElementMap> item)
		{
			_dictionary.Add(item.Key, item.Value);
		}

		public void Dispose()
		{
			// WIC sources are disposed first, then every cached Direct2D bitmap, and both
			// dictionaries are emptied last.
			foreach (KeyValuePair<String, SharpDX.WIC.Bitmap> pair in _wicBitmapSources)
			{
				pair.Value.Dispose();
			}
			foreach (KeyValuePair<RenderTarget, BitmapElementMap> pair in this)
			{
				pair.Value.Dispose();
			}
			_wicBitmapSources.Clear();
			_dictionary.Clear();
		}

		public void Clear()
		{
			// Drops the per-target maps without disposing their bitmaps and leaves the WIC sources
			// untouched, unlike Dispose and Remove(key).
			_dictionary.Clear();
		}

		public bool Contains(KeyValuePair<RenderTarget, BitmapElementMap> item)
		{
			return _dictionary.ContainsKey(item.Key) && _dictionary[item.Key].References(item.Value);
		}

		public void CopyTo(KeyValuePair<RenderTarget, BitmapElementMap>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<RenderTarget, BitmapElementMap>>)_dictionary).CopyTo(array, arrayIndex);
		}

		public bool Remove(KeyValuePair<RenderTarget, BitmapElementMap> item)
		{
			// The map passed in item is disposed and emptied before the key is removed, whether or
			// not that key was stored.
			item.Value.Dispose();
			item.Value.Clear();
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

		public bool ContainsKey(RenderTarget key)
		{
			return _dictionary.ContainsKey(key);
		}

		public void Add(RenderTarget key, BitmapElementMap value)
		{
			_dictionary.Add(key, value);
		}

		public bool Remove(RenderTarget key)
		{
			// A null key returns false instead of letting the dictionary throw.
			if (key == null)
			{
				return false;
			}
			if (_dictionary.ContainsKey(key))
			{
				// The target's bitmaps are disposed before its entry is removed.
				_dictionary[key].Dispose();
			}
			return _dictionary.Remove(key);
		}

		public bool TryGetValue(RenderTarget key, out BitmapElementMap value)
		{
			return _dictionary.TryGetValue(key, out value);
		}

		public BitmapElementMap this[RenderTarget key]
		{
			get { return _dictionary[key]; }
			// Setting a key replaces its map without disposing the bitmaps in the old one.
			set { _dictionary[key] = value; }
		}

		public ICollection<RenderTarget> Keys
		{
			get { return _dictionary.Keys; }
		}

		public ICollection<BitmapElementMap> Values
		{
			get { return _dictionary.Values; }
		}
		#endregion
	}
}
