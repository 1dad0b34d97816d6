/*
 * Bundles a fitted Bezier2d curve with three error figures, all readonly fields set once by the
 * constructor.
 */
namespace Quaneren.Core.Geometry
{
    public class BezierFitResult

    {
        public readonly Bezier2d Curve;
        public readonly double SoS;
        public readonly double AverageDeviation;
        public readonly double MaxDeviation;

        /// <summary>
        /// Stores each argument as given without checking it, so a null curve or any double value
        /// is kept unchanged.
        /// </summary>
        public BezierFitResult(Bezier2d curve, double sos, double averageDeviation, double maxDeviation)
        {
            Curve = curve;
            SoS = sos;
            AverageDeviation = averageDeviation;
            MaxDeviation = maxDeviation;
        }


    }
}
