using System;
using System.Linq;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.Editors
{
    // This class is used to help calculate the size of a spatial grid, which is a grid that groups entities based on their
    // bounds. This results in faster processing of these entities. The grid size gets calulated based on some tunable
    // parameters. 

    // The first parameters are the MaximumRows and the MaximumColumns. The MaximumRows needs to be set such that the 
    // number of containers in the vertical direction is set to this value. Similarly the MaximumColumns needs to be
    // set such that the number of containers in the horizontial direction is set to this value.

    // The second part of the task is to adjust the size of the grid for small bounds. This is acomplished using the
    // DesiredRows and DesiredColumns values. The DesiredRows is calculated by rounding the height of the bounds up to
    // the nearest integer, and the DesiredColumns likewise from the width.

    // The next part deals with finding the actual rows and column. Once the maxmum or desired rows and coumns have been
    // calculated, the final row and column values have to be choses. In this case the Rows and Column value is set to
    // whichever is smaller the maximum or the desired vales.

    // A SpatialGrid has been implmented ingeneral, however it is currently used for grouping Entity objects.

    public class SpatialGridBuilder
    {
        public SpatialGridBuilder(RectangularBounds bounds)
        {
            Bounds = bounds ?? throw new ArgumentNullException(nameof(bounds));
        }
        
        public RectangularBounds Bounds { get; }

        public int MaximumRows => 100;

        public int MaximumColumns => 100;

        /// <summary>
        /// Gives about one cell per unit of size, rounded up to at least one, with Min capping huge values before
        /// the cast. Bounds of 12.3 by 450 give 13 rows and 100 columns, with cells about 0.946
        /// high and 4.5 wide.
        /// </summary>
        public int DesiredRows => Math.Max(1, (int) Math.Ceiling(Math.Min(Bounds.Height, int.MaxValue)));

        public int DesiredColumns => Math.Max(1, (int) Math.Ceiling(Math.Min(Bounds.Width, int.MaxValue)));

        public int Rows => DesiredRows <= MaximumRows ? DesiredRows : MaximumRows;

        public int Columns => DesiredColumns <= MaximumColumns ? DesiredColumns : MaximumColumns;

        public int CellCount => Rows * Columns;

        public double CellWidth
        {
            get
            {
                // A NaN width or one under 0.001 gives a cell width of 0.
                if(double.IsNaN(Bounds.Width) || Math.Abs(Bounds.Width) < 0.001)
                    return 0;

                return Bounds.Width / Columns;
            }
        }

        public double CellHeight
        {
            get
            {
                if (double.IsNaN(Bounds.Height) || Math.Abs(Bounds.Height) < 0.001)
                    return 0;

                return Bounds.Height / Rows;
            }
        }

        /// <summary>
        /// Adds the item to every cell its bounds overlap. With cells 4.5 wide starting at X 0, an
        /// item spanning X 3 to 10 lands in columns 0 to 2.
        /// </summary>
        public void AddToGrid<T>(SpatialGrid<T> grid, T item, RectangularBounds itemBounds)
        {
            var minr = CellHeight > 0 ? (int)Math.Floor((itemBounds.Min.Y - Bounds.Min.Y) / CellHeight) : 0;
            var maxr = CellHeight > 0 ? (int)Math.Floor((itemBounds.Max.Y - Bounds.Min.Y) / CellHeight) : 0;
            var minc = CellWidth > 0 ? (int)Math.Floor((itemBounds.Min.X - Bounds.Min.X) / CellWidth) : 0;
            var maxc = CellWidth > 0 ? (int)Math.Floor((itemBounds.Max.X - Bounds.Min.X) / CellWidth) : 0;

            // Indices are clamped into the grid, so items partly outside the bounds land in the
            // edge cells.
            if(minr < 0)
                minr = 0;
            if (minc < 0)
                minc = 0;
            // An item reaching the top edge maps to index Rows exactly. For example, with 13 rows
            // of height 1, Y 13 gives 13, which is clamped to 12.
            if (maxr >= Rows)
                maxr = Rows - 1;
            if (maxc >= Columns)
                maxc = Columns - 1;

            grid.Add(minr, maxr, minc, maxc, item);
        }
    }
}
