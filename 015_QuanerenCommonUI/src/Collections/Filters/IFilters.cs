/*
 * Exposes filter collections and a FiltersChanged event that observers can subscribe to.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Common.UI.Collections.Filters
{
    public interface IFilters
    {
        IEnumerable<FilterCollection> FilterCollections { get; }
        event EventHandler FiltersChanged;
    }
}
