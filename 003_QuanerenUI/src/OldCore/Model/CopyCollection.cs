using System;
using System.Collections.Generic;
using System.Linq;

using Quaneren.Mathematics;

namespace Quaneren.Core
{
    /// <summary>The copies placed on a table, with their selection and common bounds.</summary>
    public class CopyCollection : List<Copy>
    {
        public IEnumerable<Copy> Selected
        {
            get { return this.Where(c => c.IsSelected); }
        }

        public void ClearSelection()
        {
            foreach (Copy c in this)
                c.IsSelected = false;
        }

        /// <summary>The bounds of all copies; an empty box at the origin when there are none.</summary>
        public MinMax MinMax
        {
            get
            {
                if (Count == 0)
                    return new MinMax();
                return new MinMax(this.SelectMany(c => c.Perimeter));
            }
        }

        public event EventHandler CopiesChanged;

        /// <summary>Drops the copies' cached placement and tells the listeners that copies changed.</summary>
        public void InvalidateCopies()
        {
            foreach (Copy c in this)
                c.Invalidate();
            EventHandler handler = CopiesChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
