/*
 * A read-only map from entity persistent id to selection flag, used to undo a selection change.
 */
namespace Quaneren.Presentation.Pattern.Data
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Quaneren.Core.Entities;

	public class ChangeEntitySelectionUndoData : IReadOnlyDictionary<Guid, bool>
	{
		private readonly ReadOnlyDictionary<Guid, bool> _dictionary;

		/// <summary>
		/// Only entities whose id appears in entitySelectionStates get an entry, and each flag can
		/// be inverted as it is stored. For example, with states {A: true, B: false}, entities [A,
		/// C] and inversion on, the map becomes {A: false}. A duplicate persistent id in entities
		/// makes ToDictionary throw.
		/// </summary>
		public ChangeEntitySelectionUndoData(Dictionary<Guid, bool> entitySelectionStates, IList<Entity> entities, bool invertSelectionState = false)
		{
			// A null entities list is not checked here; the Where call throws instead.
			if (entitySelectionStates == null)
			{
				throw new ArgumentNullException(nameof(entitySelectionStates));
			}

			var dictionary = entities
				.Where(e => entitySelectionStates.ContainsKey(e.PersistentId)).ToDictionary(
					e => e.PersistentId, e => invertSelectionState ? !entitySelectionStates[e.PersistentId] : entitySelectionStates[e.PersistentId]);

			_dictionary = new ReadOnlyDictionary<Guid, bool>(dictionary);
		}

		#region IReadOnlyDictionary<Guid,bool> Members

		/// <summary>
		/// Every member below passes straight to the wrapped dictionary.
		/// </summary>
		public IEnumerator<KeyValuePair<Guid, bool>> GetEnumerator()
		{
			return _dictionary.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public int Count => _dictionary.Count;

		public bool ContainsKey(Guid key)
		{
			return _dictionary.ContainsKey(key);
		}

		public bool TryGetValue(Guid key, out bool value)
		{
			return _dictionary.TryGetValue(key, out value);
		}

		public bool this[Guid key] => _dictionary[key];

		public IEnumerable<Guid> Keys => _dictionary.Keys;

		public IEnumerable<bool> Values => _dictionary.Values;

		#endregion
	}
}
