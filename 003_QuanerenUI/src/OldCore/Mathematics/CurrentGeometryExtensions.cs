using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Quaneren.Mathematics
{
    /// <summary>
    /// The old generation's Point2d and Line2d are the current Core's; these are the few members
    /// the old code reads under the names it knew them by.
    /// </summary>
    public static class CurrentGeometryExtensions
    {
        extension(Point2d pt)
        {
            /// <summary>True when the points lie within tolerance of each other.</summary>
            public bool CloseEnough(Point2d other, double tolerance)
            {
                return pt.IsWithinCircle(other, tolerance);
            }

            public bool IsCloseEnough(Point2d other, double tolerance)
            {
                return pt.IsWithinCircle(other, tolerance);
            }
        }

        extension(Point2d)
        {
            /// <summary>The mean of the points; the origin when there are none.</summary>
            public static Point2d Average(IEnumerable<Point2d> points)
            {
                int n = 0;
                Point2d sum = Point2d.Zero;
                foreach (Point2d p in points)
                {
                    sum += p;
                    n++;
                }
                return n == 0 ? Point2d.Zero : sum / n;
            }

            /// <summary>Reads "x,y" written with the invariant culture (as PSXML holds points).</summary>
            public static bool TryParse(string str, out Point2d pt)
            {
                return Point2d.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out pt);
            }
        }

        extension(Line2d line)
        {
            /// <summary>The length of the line.</summary>
            public double Abs()
            {
                return line.Length;
            }

            public MinMax MinMax
            {
                get { return new MinMax(line.A, line.B); }
            }

            /// <summary>Adds the parts left and right of the vertical line x to the lists given.</summary>
            public void SplitX(double x, ICollection<Line2d> left, ICollection<Line2d> right)
            {
                ICollection<Line2d> l, r;
                line.SplitX(x, out l, out r);
                foreach (Line2d part in l)
                    left.Add(part);
                foreach (Line2d part in r)
                    right.Add(part);
            }
        }

        extension(Line2d)
        {
            /// <summary>The line of no length at the origin.</summary>
            public static Line2d Zero
            {
                get { return new Line2d(Point2d.Zero, Point2d.Zero); }
            }
        }
    }
}
