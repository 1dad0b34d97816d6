/*
 * Stores a 3D point together with four corner points offset around it. The corners lie along a
 * scaled normal and along a chosen thickness axis. The public constructor computes the corners
 * from the normal and the axis. Transform maps all five points through a Transform3D and passes
 * them to the private constructor, so the corners are not recomputed. Every property is get-only,
 * so an instance never changes after construction.
 */
using System;
using System.Windows.Media.Media3D;
using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Plugin.Revolver.Geometry
{
	internal class SegmentPoint
    {
        public SegmentPoint(Point3D point, Vector3D normal, Axis segmentThicknessAxis)
        {
            // Normalizing and then scaling makes the normal offset length exactly 0.05, whatever
            // the length of the incoming normal.
            normal.Normalize();
            normal *= 0.05;

            Point = point;
            // On the thickness axis the corners sit 0.05 to either side of the point, and the
            // normal's component on that axis is ignored; on the other two axes they move by plus
            // or minus the scaled normal. For example, with Axis.Z, point (1,2,3) and normal
            // (3,4,0), the normal scales to (0.03,0.04,0), giving TopLeft (1.03,2.04,3.05) and
            // BottomRight (0.97,1.96,2.95).
            switch (segmentThicknessAxis)
            {
                case Axis.X:
                    NormalTopLeft    = new Point3D(point.X + 0.05, point.Y + normal.Y, point.Z + normal.Z);
                    NormalTopRight   = new Point3D(point.X - 0.05, point.Y + normal.Y, point.Z + normal.Z);
                    NormalBottomLeft = new Point3D(point.X + 0.05, point.Y - normal.Y, point.Z - normal.Z);
                    NormalBottomRight= new Point3D(point.X - 0.05, point.Y - normal.Y, point.Z - normal.Z);
                    break;
                case Axis.Y:
                    NormalTopLeft    = new Point3D(point.X + normal.X, point.Y + 0.05, point.Z + normal.Z);
                    NormalTopRight   = new Point3D(point.X + normal.X, point.Y - 0.05, point.Z + normal.Z);
                    NormalBottomLeft = new Point3D(point.X - normal.X, point.Y + 0.05, point.Z - normal.Z);
                    NormalBottomRight= new Point3D(point.X - normal.X, point.Y - 0.05, point.Z - normal.Z);
                    break;
                case Axis.Z:
                    NormalTopLeft    = new Point3D(point.X + normal.X, point.Y + normal.Y, point.Z + 0.05);
                    NormalTopRight   = new Point3D(point.X + normal.X, point.Y + normal.Y, point.Z - 0.05);
                    NormalBottomLeft = new Point3D(point.X - normal.X, point.Y - normal.Y, point.Z + 0.05);
                    NormalBottomRight= new Point3D(point.X - normal.X, point.Y - normal.Y, point.Z - 0.05);
                    break;
                // Any Axis value other than X, Y or Z throws here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(segmentThicknessAxis), segmentThicknessAxis, null);
            }
        }

        /// <summary>
        /// Used only by Transform, to keep corners that are already transformed.
        /// </summary>
        private SegmentPoint(Point3D point, Point3D normalTopLeft, Point3D normalTopRight, Point3D normalBottomLeft, Point3D normalBottomRight)
        {
            Point = point;
            NormalTopLeft = normalTopLeft;
            NormalTopRight = normalTopRight;
            NormalBottomLeft = normalBottomLeft;
            NormalBottomRight = normalBottomRight;
        }

		public Point3D Point { get; }
        public Point3D NormalTopLeft { get; }
        public Point3D NormalTopRight { get; }
        public Point3D NormalBottomLeft { get; }
        public Point3D NormalBottomRight { get; }

        /// <summary>
        /// Returns a new instance and leaves this one unchanged; the corners go through the Point3D
        /// overload, so translations move them as well as the centre point.
        /// </summary>
        public SegmentPoint Transform(Transform3D tm)
        {
            return new SegmentPoint(tm.Transform(Point),
                                    tm.Transform(NormalTopLeft),
                                    tm.Transform(NormalTopRight),
                                    tm.Transform(NormalBottomLeft),
                                    tm.Transform(NormalBottomRight));
        }
    }
}
