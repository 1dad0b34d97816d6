using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;

namespace Plugin.HideShot.Editor
{
    /// <summary>
    /// Tidies outlines that come from clipping painted zones, whose raster origin leaves spikes:
    /// single points that jut out and come straight back.
    /// </summary>
    internal static class PerimeterUtilities
    {
        /// <summary>
        /// A vertex whose outline turns back on itself by more than this (in degrees) is a spike.
        /// </summary>
        private const double SpikeTurnDegrees = 150.0;

        /// <summary>
        /// Returns the closed outline without repeated points and without spikes, removing spikes
        /// again until none is left. Outlines of fewer than four points come back unchanged.
        /// </summary>
        public static List<Point2d> RemoveJaggedOutliers(IReadOnlyList<Point2d> outline)
        {
            var points = new List<Point2d>(outline);
            if (points.Count < 4)
                return points;

            // A closed outline may repeat its first point at the end.
            if (AreSame(points[0], points[points.Count - 1]))
                points.RemoveAt(points.Count - 1);

            var cosLimit = Math.Cos(SpikeTurnDegrees * Math.PI / 180.0);
            var changed = true;
            while (changed && points.Count > 3)
            {
                changed = false;
                for (var i = 0; i < points.Count && points.Count > 3; i++)
                {
                    var previous = points[(i + points.Count - 1) % points.Count];
                    var current = points[i];
                    var next = points[(i + 1) % points.Count];

                    if (AreSame(previous, current))
                    {
                        points.RemoveAt(i--);
                        changed = true;
                        continue;
                    }

                    // The turn at the vertex compares the incoming and outgoing directions: a
                    // cosine near -1 means the outline runs out to the vertex and back again.
                    var inX = current.X - previous.X;
                    var inY = current.Y - previous.Y;
                    var outX = next.X - current.X;
                    var outY = next.Y - current.Y;
                    var lengths = Math.Sqrt(inX * inX + inY * inY) * Math.Sqrt(outX * outX + outY * outY);
                    if (lengths <= double.Epsilon)
                        continue;

                    var cosTurn = (inX * outX + inY * outY) / lengths;
                    if (cosTurn < cosLimit)
                    {
                        points.RemoveAt(i--);
                        changed = true;
                    }
                }
            }

            return points;
        }

        private static bool AreSame(Point2d a, Point2d b) =>
            Math.Abs(a.X - b.X) < 1e-9 && Math.Abs(a.Y - b.Y) < 1e-9;
    }
}
