/*
 * Holds a list of Nest tables plus a selected position; changing the position raises
 * CurrentTableChanged, and CurrentTable reads or selects by object through that position.
 */
using System;
using System.Collections.Generic;

namespace Quaneren.Core.Nesting
{
    public class TableCollection : List<Nest>
    {
        /// <summary>
        /// -1 means no table is selected.
        /// </summary>
        private int _i = -1;

        public TableCollection()
        {
        }

        public int CurrentIndex
        {
            get => _i;
            set
            {
                // Setting the same index again raises no event; the value is not range-checked.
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
            var handler = CurrentTableChanged;

            handler?.Invoke(this, e);
        }

        public Nest CurrentTable
        {
            get
            {
                // An index that is out of range, including one left stale after items are removed,
                // yields null.
                if (_i >= 0 && _i < Count)
                    return this[_i];
                return null;
            }
            // A table not in the list, or null, gives -1 and clears the selection; a duplicate
            // selects its first occurrence.
            set => CurrentIndex = IndexOf(value);
        }
    }
}
