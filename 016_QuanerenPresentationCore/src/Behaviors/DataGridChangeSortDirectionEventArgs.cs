using System;
using System.ComponentModel;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Carries the column (by sort member path) and direction a source wants its data grid header
    /// to show; the parameterless form asks for no sorted column.
    /// </summary>
    public class DataGridChangeSortDirectionEventArgs : EventArgs
    {
        public DataGridChangeSortDirectionEventArgs()
        {
        }

        public DataGridChangeSortDirectionEventArgs(string sortMemberPath, ListSortDirection sortDirection)
        {
            SortMemberPath = sortMemberPath;
            SortDirection = sortDirection;
        }

        public string SortMemberPath { get; }

        public ListSortDirection? SortDirection { get; }
    }
}
