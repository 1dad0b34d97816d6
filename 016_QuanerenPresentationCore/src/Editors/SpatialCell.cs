/*
 * Holds the items of one row and column of a spatial grid and can move them down into a nested
 * grid one level deeper. Right after a successful Subdivide, the items are reached through
 * SpatialGrid and the cell's own list is empty.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Quaneren.Presentation.Core.Editors
{
    public class SpatialCell<T> : List<T>
    {
        #region Fields
        /// <summary>
        /// Subdivide stops past this depth: a cell at depth 9 may still split into depth 10, but
        /// one at depth 10 may not.
        /// </summary>
        public const int MaximumDepth = 10;
        #endregion

        #region Constructors
        public SpatialCell(SpatialGrid<T> parent, int row, int column)
        {
            if (Row < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(row));
            }

            if (Column < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(column));
            }

            Parent = parent ?? throw new ArgumentNullException(nameof(parent));
            Row = row;
            Column = column;
        }

        public SpatialCell(SpatialGrid<T> parent, int row, int column, IEnumerable<T> list) : this(parent, row, column)
        {
            AddRange(list);
        }
        #endregion

        #region Properties
        public SpatialGrid<T> Parent { get; }
        public int Row { get; }
        public int Column { get; }
        public SpatialGrid<T> SpatialGrid { get; private set; }
        #endregion

        #region Methods
        public void Subdivide(SpatialGrid<T> root, int depth, RectangularBounds bounds, CancellationToken cancellationToken)
        {
            // An empty cell is not split, and the call returns with SpatialGrid unchanged.
            if (this.Any() == false || depth + 1 > MaximumDepth)
            {
                return;
            }

            SpatialGrid = new SpatialGrid<T>(root, depth + 1, bounds, this, cancellationToken);
           
            // Clearing must come after the child grid is built from this list, because clearing
            // first would hand it nothing.
            Clear();
        }
        #endregion
    }
}
