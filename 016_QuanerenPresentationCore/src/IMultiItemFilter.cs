using System;

namespace Quaneren.Presentation.Core
{
    /// <summary>
    /// Filter over items of type T, with an enabled flag and a change event.
    /// </summary>
    public interface IMultiItemFilter<T>
    {
        bool IsEnabled { get; }
        event EventHandler FilterChanged;
        bool PassesFilter(T item);
    }
}
