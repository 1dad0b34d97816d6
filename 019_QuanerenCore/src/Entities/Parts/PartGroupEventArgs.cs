/*
 * Carries the group an event concerns. Only GroupRemoved passes an index, the removed group's
 * former position; every other event leaves Index at -1.
 */
using System;

namespace Quaneren.Core.Entities.Parts
{
    public class PartGroupEventArgs : EventArgs
    {
        private readonly PartGroup _group;
        private readonly int _index;

        public PartGroupEventArgs(PartGroup group, int index = -1)
        {
            if (group == null)
                throw new NullReferenceException("A required dependency was null.");

            _group = group;
            _index = index;
        }

        public PartGroup Group => _group;

        public int Index => _index;
    }
}
