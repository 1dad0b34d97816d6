using System;
using System.Windows.Controls;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Focus request for the data grid cell of the given item in the given column.
    /// </summary>
    public class DataGridFocusCellEventArgs : EventArgs
    {
        public DataGridFocusCellEventArgs(object item, DataGridColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }

        public DataGridColumn Column { get; }
    }
}
