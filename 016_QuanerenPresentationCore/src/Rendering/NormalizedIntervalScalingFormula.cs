using System;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// Cells are a round interval (1, 2 or 5 times a power of ten) chosen so that about the given
    /// number of cells span the range; a higher density gives more, smaller cells.
    /// </summary>
    public class NormalizedIntervalScalingFormula : GridCellScalingFormula
    {
        public NormalizedIntervalScalingFormula(double density)
        {
            Density = density;
        }

        public double Density { get; }

        public override double GetCellSize(double minimum, double maximum, View view)
        {
            var length = Math.Abs(maximum - minimum);
            if (length <= 0 || Density <= 0)
            {
                return 1;
            }

            // For example, a length of 37 at a density of 10 gives a raw interval of 3.7, which
            // normalizes up to 5.
            var raw = length / Density;
            var magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            var normalized = raw / magnitude;

            var step = normalized <= 1 ? 1 : normalized <= 2 ? 2 : normalized <= 5 ? 5 : 10;
            return step * magnitude;
        }
    }
}
