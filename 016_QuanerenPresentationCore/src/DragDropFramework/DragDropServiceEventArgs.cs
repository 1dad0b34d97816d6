/*
 * Holds an optional group name object that is stored once at construction and exposed read-only;
 * it stays null when no group is given.
 */
using System;

namespace Quaneren.Presentation.Core.DragDropFramework
{
    public class DragDropServiceEventArgs : EventArgs
    {
        private readonly object _groupName;

        public DragDropServiceEventArgs(object groupName = null)
        {
            _groupName = groupName;
        }

        public object GroupName
        {
            get
            {
                return _groupName;
            }
        }
    }
}
