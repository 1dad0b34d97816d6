using System;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// Cells are the set spacing multiplied or divided by whole powers of a base (10 for metric
    /// units, 2 otherwise), picked so that no more than <see cref="MaximumCellCount"/> cells span
    /// the range. With the spacing as a minimum, cells never get smaller than the spacing.
    /// </summary>
    public class ExponentialScalingFormula : GridCellScalingFormula
    {
        public const int MaximumCellCount = 40;

        public ExponentialScalingFormula(double cellSpacing, bool isCellSpacingMinimum, bool isDecimalBase)
        {
            CellSpacing = cellSpacing;
            IsCellSpacingMinimum = isCellSpacingMinimum;
            Base = isDecimalBase ? 10 : 2;
        }

        public double CellSpacing { get; }
        public bool IsCellSpacingMinimum { get; }
        public int Base { get; }

        public override double GetCellSize(double minimum, double maximum, View view)
        {
            var length = Math.Abs(maximum - minimum);
            if (CellSpacing <= 0 || length <= 0)
            {
                return CellSpacing > 0 ? CellSpacing : 1;
            }

            // For example, a spacing of 1 over a length of 100 with base 2 gives 2^2 = 4: 25 cells.
            var exponent = Math.Ceiling(Math.Log(length / (CellSpacing * MaximumCellCount), Base));
            if (IsCellSpacingMinimum)
            {
                exponent = Math.Max(exponent, 0);
            }

            return CellSpacing * Math.Pow(Base, exponent);
        }
    }
}
