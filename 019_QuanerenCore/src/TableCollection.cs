/*
 * Keeps a list of tables plus a current index, which is −1 for none. Changes to the index raise
 * CurrentTableChanged. Adding or removing tables neither adjusts the index nor raises the event.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Core
{
    public class TableCollection : List<Table>
    {
        private int _i = -1;

        public TableCollection()
        {
        }

        public int CurrentIndex
        {
            get { return _i; }
            set
            {
                if (_i != value)
                {
                    _i = value;
                    OnCurrentTableChanged(EventArgs.Empty);
                }
            }
        }

        public event EventHandler CurrentTableChanged;

        protected virtual void OnCurrentTableChanged(EventArgs e)
        {
            EventHandler handler = CurrentTableChanged;
            if (handler != null)
                handler(this, e);
        }

        public Table CurrentTable
        {
            // Returns null whenever the stored index falls outside the list, for example after
            // tables are removed.
            get { return (_i >= 0 && _i < Count) ? this[_i] : null; }
            // A table not in the list, or null, gives IndexOf −1, which clears the current
            // selection.
            set { CurrentIndex = IndexOf(value); }
        }
    }
}
