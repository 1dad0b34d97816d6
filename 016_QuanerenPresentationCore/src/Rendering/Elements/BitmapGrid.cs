using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    /// <summary>
    /// Represents a grid of bitmap cells.
    /// </summary>
    public class BitmapGrid : IDisposable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="BitmapGrid"/> class.
        /// </summary>
        /// <param name="cells">The cells of the grid.</param>
        /// <param name="rows">The number of rows in the grid.</param>
        /// <param name="columns">The number of columns in the grid.</param>
        public BitmapGrid(IEnumerable<BitmapCell> cells, int rows, int columns)
        {
            // Copies the cells into a list, so later changes to the source sequence do not affect
            // the grid.
            Cells = cells.ToList().AsReadOnly();
            Rows = rows;
            Columns = columns;
        }

        /// <summary>
        /// Gets a read-only collection of the cells in the grid.
        /// </summary>
        public ReadOnlyCollection<BitmapCell> Cells { get; }

        /// <summary>
        /// Gets the number of rows in the grid.
        /// </summary>
        public int Rows { get; }

        /// <summary>
        /// Gets the number of columns in the grid.
        /// </summary>
        public int Columns { get; }

        /// <summary>
        /// Disposes of this instance.
        /// </summary>
        public void Dispose()
        {
            // The grid owns its cells, and disposing it disposes every cell's bitmap.
            Cells.ForEach(c => c.Dispose());
        }
    }
}
