/*
 * Holds a named, observable set of filters over values of type T and decides whether an item
 * passes them. An item passes when it equals the value of any enabled filter. When no filter or
 * every filter is enabled, nothing is filtered out and all items pass. Clearing disables every
 * filter instead of removing it, then reports the change to CanClearFilters and calls
 * OnFiltersCleared.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Common.UI.Collections.Filters
{
	public class FilterCollection<T> : FilterCollection
	{
		public FilterCollection(string name)
			: base(name)
		{
		}

		public ObservableCollection<Filter<T>> Filters { get; } = new ObservableCollection<Filter<T>>();

		public override bool CanClearFilters => Filters.Any(f => f.Enabled);

		public override int Count => Filters.Count;

		public override void Add(Filter item)
		{
			// A filter of another type is dropped without notice.
			if (item is Filter<T> typedItem)
			{
				Filters.Add(typedItem);
			}
		}

		public override void Clear()
		{
			Filters.Clear();
		}

		public override IEnumerator<Filter> GetEnumerator()
		{
			return Filters.GetEnumerator();
		}

		protected override void ClearFilters()
		{
			Filters.ForEach(f => f.UpdateEnabled(false));
			RaisePropertyChanged(()=>CanClearFilters);

			OnFiltersCleared();
		}

		public override bool PassesFilter(object comparisonItem)
		{
			// With filters A, B and C and only B enabled, an item passes only if it equals B's
			// value; with all three enabled or none, every item passes.
			if (false == HasFilters(out var enabledFilters))
				return true;

			return enabledFilters.Any(f => Matches(f.Item, comparisonItem));
		}

		public override bool AnyMatchingFilter(object comparisonItem)
		{
			// Unlike PassesFilter, this ignores the Enabled flags and checks every filter.
			return Filters.Any(f => Matches(f.Item, comparisonItem));
		}

		private bool HasFilters(out ICollection<Filter<T>> enabled)
		{
			enabled = Filters.Where(f => f.Enabled).ToList();
			return enabled.Count > 0 && enabled.Count < Filters.Count;
		}

		private static bool Matches(T item, object comparisonItem)
		{
			// An item of another type never matches.
			if (!(comparisonItem is T))
			{
				return false;
			}

			return item.Equals((T) comparisonItem);
		}
	}
}
