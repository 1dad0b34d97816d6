/*
 * Wraps one IndexedNest with two settable values filled in later: PreviousNestIndex, which stays
 * -1 until assigned, and the IsCurrentNest flag.
 */
using Quaneren.Core.Nesting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;

namespace Quaneren.Presentation.Nesting.Data
{
    internal class RemoveNestData
    {
        public RemoveNestData(IndexedNest nest)
        {
            IndexedNest = nest;
        }

        public IndexedNest IndexedNest { get; }
        public int PreviousNestIndex { get; set; } = -1;
        public bool IsCurrentNest { get; set; }
    }
}
