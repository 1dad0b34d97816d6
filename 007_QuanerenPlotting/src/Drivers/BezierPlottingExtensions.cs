using System;
using Quaneren.Core.Geometry;

namespace Quaneren.Plotting.Drivers
{
    /// <summary>
    /// Curve measures the ExtraTech provider needs to pick a speed for a Bezier.
    /// </summary>
    public static class BezierPlottingExtensions
    {
        private const int Samples = 64;

        /// <summary>
        /// Arc length divided by the total turn of the tangent along the curve, i.e. the radius of
        /// the circle arc that turns as much over the same length. A curve that does not turn
        /// gives double.MaxValue.
        /// </summary>
        public static double AverageRadiusForPlotting(this Bezier2d bezier)
        {
            double turn = 0;
            Point2d previous = bezier.TangentAtT(0);
            for (int i = 1; i <= Samples; i++)
            {
                Point2d tangent = bezier.TangentAtT((double)i / Samples);
                turn += Math.Abs(Math.Atan2(previous.X * tangent.Y - previous.Y * tangent.X, previous.X * tangent.X + previous.Y * tangent.Y));
                previous = tangent;
            }

            return turn > 1e-9 ? bezier.GetArcLength() / turn : double.MaxValue;
        }
    }
}
