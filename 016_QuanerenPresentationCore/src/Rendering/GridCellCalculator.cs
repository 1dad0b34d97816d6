/*
 * Works out the grid spacing for one axis: the properties' ScalingFormula gives a cell size for
 * the range and view, and the range is widened outward to whole multiples of it.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering
{
    // Helper class that extrapolates grid calculations from the rendering code
    // and waits to calculate values until it's needed (not before/after)
    public class GridCellCalculator
    {
        /// <summary>
        /// Everything is computed once here; a null properties argument throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public GridCellCalculator(GridProperties properties, double minimum, double maximum, View view)
        {
            Properties = properties ?? throw new ArgumentOutOfRangeException(nameof(properties));
            Minimum = minimum;
            Maximum = maximum;
            View = view;
            Calculate();
        }

        public GridProperties Properties { get; }
        public double Minimum { get; }
        public double Maximum { get; }
        public View View { get; }

        public double CellSize { get; private set; }
        public double NewMinimum { get; private set; }
        public double NewMaximum { get; private set; }

        private void Calculate()
        {
            CellSize = Properties.ScalingFormula.GetCellSize(Minimum, Maximum, View);
            // Floor and Ceiling snap outward: a range of 3.7 to 18.2 with cell size 5 becomes 0 to
            // 20.
            NewMinimum = Math.Floor(Minimum / CellSize) * CellSize;
            NewMaximum = Math.Ceiling(Maximum / CellSize) * CellSize;
        }
    }
}
