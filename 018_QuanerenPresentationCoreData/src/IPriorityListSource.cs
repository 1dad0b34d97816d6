/*
 * Provides, replaces and resets the priority list container used for plot sorting.
 */
using Quaneren.Core.Plotting.Sorting;

namespace Quaneren.Presentation.Core.Data
{
    public interface IPriorityListSource
    {
        PriorityListContainer GetPriorityList();
        void Update(PriorityListContainer newPriorityList);
        void Reset();
    }
}
