using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Quaneren.Core
{
	/// <summary>
	/// Represents a dynamic data collection (derived from <see cref="ObservableCollection&lt;T&gt;"/>) that allows for custom ordering.
	/// Note: Whereas <see cref="ObservableCollection&lt;T&gt;"/> notifies of item-move operations, this collection's notification mechanism
	/// does not differentiate between moving a single item and complete re-sorting and notifies of order changes via
	/// the <see cref="OrderChanged"/> event.
	/// </summary>
	/// <typeparam name="T">The type of elements in the collection.</typeparam>
	public class ReorderableObservableCollection<T> : ObservableCollection<T>, IReorderableCollection
	{
		/// <summary>
		/// The collection starts with a copy of the given items.
		/// </summary>
		public ReorderableObservableCollection(IEnumerable<T> enumerable)
			: base(enumerable)
		{
		}

		/// <summary>
		/// OrderChanged is never raised by the collection itself. Whoever reorders the items must
		/// call this once afterwards, whether one item moved or all.
		/// </summary>
		public void NotifyOrderChange()
		{
			OrderChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Occurs when order of the items in this collection changes.
		/// </summary>
		public event EventHandler OrderChanged;
	}
}
