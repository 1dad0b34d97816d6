// Stand-in for WW.Math (no registry serves it): internal geometry used by the DXF reader to fill in the
// approximation points of a spline-fit 2D polyline when the file stores only its control frame.
using System.Collections.Generic;

namespace WW.Math.Geometry
{
    /// <summary>
    /// Samples a uniform B-spline given by its control points: clamped at both ends when open,
    /// periodic when closed.
    /// </summary>
    internal static class UniformBSpline
    {
        public static List<Point2D> Sample(IList<Point2D> controlPoints, int degree, bool closed, int segmentsPerSpan)
        {
            var result = new List<Point2D>();
            int count = controlPoints.Count;
            if (count == 0)
            {
                return result;
            }

            if (segmentsPerSpan < 1)
            {
                segmentsPerSpan = 1;
            }

            degree = System.Math.Max(1, System.Math.Min(degree, count - 1));
            if (count < 2)
            {
                result.Add(controlPoints[0]);
                return result;
            }

            var points = new List<Point2D>(controlPoints);
            var knots = new List<double>();
            double start, end;
            if (closed)
            {
                // Periodic: the first `degree` points are repeated and the knots are evenly spaced.
                for (int i = 0; i < degree; i++)
                {
                    points.Add(controlPoints[i]);
                }

                for (int i = 0; i < points.Count + degree + 1; i++)
                {
                    knots.Add(i);
                }

                start = degree;
                end = points.Count;
            }
            else
            {
                // Clamped: the curve starts at the first and ends at the last control point.
                for (int i = 0; i <= degree; i++)
                {
                    knots.Add(0);
                }

                for (int i = 1; i < count - degree; i++)
                {
                    knots.Add(i);
                }

                for (int i = 0; i <= degree; i++)
                {
                    knots.Add(count - degree);
                }

                start = 0;
                end = count - degree;
            }

            int spans = (int)System.Math.Round(end - start);
            for (int span = 0; span < spans; span++)
            {
                for (int s = 0; s < segmentsPerSpan; s++)
                {
                    result.Add(Evaluate(points, knots, degree, start + span + (double)s / segmentsPerSpan));
                }
            }

            result.Add(Evaluate(points, knots, degree, end));
            return result;
        }

        /// <summary>
        /// De Boor's algorithm at parameter t.
        /// </summary>
        private static Point2D Evaluate(IList<Point2D> points, IList<double> knots, int degree, double t)
        {
            int k = degree;
            while (k < points.Count - 1 && knots[k + 1] <= t)
            {
                k++;
            }

            var dx = new double[degree + 1];
            var dy = new double[degree + 1];
            for (int j = 0; j <= degree; j++)
            {
                dx[j] = points[j + k - degree].X;
                dy[j] = points[j + k - degree].Y;
            }

            for (int r = 1; r <= degree; r++)
            {
                for (int j = degree; j >= r; j--)
                {
                    double left = knots[j + k - degree];
                    double right = knots[j + 1 + k - r];
                    double alpha = right - left == 0 ? 0 : (t - left) / (right - left);
                    dx[j] = (1 - alpha) * dx[j - 1] + alpha * dx[j];
                    dy[j] = (1 - alpha) * dy[j - 1] + alpha * dy[j];
                }
            }

            return new Point2D(dx[degree], dy[degree]);
        }
    }
}
