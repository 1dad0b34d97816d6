/*
 * Provides and replaces sorting options, and exposes an Updated event for listeners.
 */
using System;
using Quaneren.Core.Plotting.Sorting;

namespace Quaneren.Presentation.Core.Data
{
    public interface ISortingOptionsSource
    {
        SortingOptions GetOptions();
        void Update(SortingOptions newSortingOptions);
        event EventHandler Updated;
    }
}
