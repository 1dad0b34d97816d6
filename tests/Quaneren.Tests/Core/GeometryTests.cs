/*
 * Spot checks across the core geometry types. They cover the 3D cross product and text round-trip
 * of Point3d, and the offset and area of Poly2d. They also cover the curvature of a straight
 * segment, crossings between polylines and lines, splitting a circle whose start is not at angle
 * zero, and inverting copied Transform2d objects.
 */
using System.Linq;
using Quaneren.Core.Geometry;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class GeometryTests
    {
        [Fact]
        public void CrossOfXAndYIsZAndPointsReadBackAsWritten()
        {
            var z = new Point3d(1, 0, 0).Cross(new Point3d(0, 1, 0));
            var point = new Point3d(1.5, -2, 3.25);

            // The round-trip "R" format with the invariant culture must let TryParse recover
            // exactly the same coordinates, which is why the check uses exact equality.
            var parsed = Point3d.TryParse(point.ToPsxmlString("R", System.Globalization.CultureInfo.InvariantCulture),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var read);

            Assert.Equal(new Point3d(0, 0, 1), z);
            Assert.True(parsed);
            Assert.Equal(point, read);
        }

        [Fact]
        public void OffsetOfCounterClockwiseSquareGrowsItByTheWidth()
        {
            // A closed, counter-clockwise 2x2 square; repeating the first point closes it.
            var square = new Poly2d(new Point2d(0, 0), new Point2d(2, 0), new Point2d(2, 2), new Point2d(0, 2), new Point2d(0, 0));

            // Expanding by 0.5 must push every side outward, giving bounds from -0.5 to 2.5 on
            // both axes.
            var offset = square.Expand(0.5);
            var bounds = offset.GetBounds();

            Assert.Equal(-0.5, bounds.Min.X, 6);
            Assert.Equal(-0.5, bounds.Min.Y, 6);
            Assert.Equal(2.5, bounds.Max.X, 6);
            Assert.Equal(2.5, bounds.Max.Y, 6);
        }

        [Fact]
        public void StraightSegmentHasNoCurvature()
        {
            var segment = new LineCurve2d(new Line2d(new Point2d(0, 0), new Point2d(3, 4)));

            var curvature = segment.CurvaturePair(0.5);

            // A straight segment must report zero curvature and an infinite radius of curvature.
            Assert.Equal(0.0, curvature.Curvature);
            Assert.True(double.IsInfinity(curvature.RadiusOfCurvature));
        }

        [Fact]
        public void PolylineCrossedByALineReportsEveryCrossing()
        {
            // Each of the three segments crosses y=1 at its midpoint, at x=0.5, 1.5 and 2.5.
            var zigzag = new Poly2d(new Point2d(0, 0), new Point2d(1, 2), new Point2d(2, 0), new Point2d(3, 2));

            // Sorting by X keeps the check independent of the order in which Intersect returns its
            // points.
            var crossings = zigzag.Intersect(new Line2d(new Point2d(-1, 1), new Point2d(4, 1))).OrderBy(p => p.X).ToList();

            Assert.Equal(3, crossings.Count);
            Assert.Equal(0.5, crossings[0].X, 6);
            Assert.Equal(1.5, crossings[1].X, 6);
            Assert.Equal(2.5, crossings[2].X, 6);
        }

        [Fact]
        public void SeparateLinesHaveNoCrossingAndOverlappingLinesNoGap()
        {
            var line = new Line2d(new Point2d(0, 0), new Point2d(1, 0));

            // Parallel lines one unit apart yield no intersection parameters.
            Assert.Empty(line.IntersectionTvals(new Line2d(new Point2d(0, 1), new Point2d(1, 1))));
            // The second line covers the first and extends past both of its ends, so the distance
            // must be zero.
            Assert.Equal(0, line.DistanceTo(new Line2d(new Point2d(-1, 0), new Point2d(2, 0))), 6);
        }

        [Fact]
        public void PolyAreaIsPositiveAndFollowsAddedPoints()
        {
            // The triangle (0,0), (2,0), (2,2) has area 2. Adding (0,2) turns it into the 2x2
            // square, area 4.
            var poly = new Poly2d(new Point2d(0, 0), new Point2d(2, 0), new Point2d(2, 2));
            Assert.Equal(2, poly.GetArea(), 6);

            poly.Add(new Point2d(0, 2));
            Assert.Equal(4, poly.GetArea(), 6);

            // This is the same square wound clockwise, and GetArea must still return a positive 4.
            var clockwise = new Poly2d(new Point2d(0, 0), new Point2d(0, 2), new Point2d(2, 2), new Point2d(2, 0));
            Assert.Equal(4, clockwise.GetArea(), 6);
        }

        [Fact]
        public void CircleNotStartingAtZeroSplitsIntoForwardArcs()
        {
            // The circle starts at (0,1), at 90 degrees. Splits at t=0.25 and 0.5 fall at 180 and
            // 270 degrees. The last piece therefore runs from (0,-1) through (1,0) back to (0,1),
            // wrapping past angle zero.
            var circle = new Circle2d(new Point2d(0, 0), new Point2d(0, 1), CircularDirection.Counterclockwise);

            var pieces = circle.Split(0.25, 0.5).Cast<Arc2d>().ToList();

            Assert.Equal(3, pieces.Count);
            // Every piece must sweep forward, including the one that crosses angle zero.
            Assert.All(pieces, arc => Assert.True(arc.SweepAngle > 0));
            var middleOfLast = pieces[2].AtT(0.5);
            Assert.Equal(1, middleOfLast.X, 6);
            Assert.Equal(0, middleOfLast.Y, 6);
        }

        [Fact]
        public void InvertingACopyLeavesTheSourceInverseIntact()
        {
            // After these three calls, source holds the inverse of a translation by (1,0).
            var source = new Transform2d();
            source.Translate(1, 0);
            source.Inverse();
            var copy = new Transform2d();
            // The copy takes source's whole state. Inverting the copy must not disturb source, so
            // each can be inverted back independently.
            copy.Set(source);

            copy.Inverse();
            source.Inverse();

            // Inverting twice restores the translation, so both transforms map the origin to x=1.
            Assert.Equal(1, source.Transform(new Point2d(0, 0)).X, 6);
            Assert.Equal(1, copy.Transform(new Point2d(0, 0)).X, 6);
        }
    }
}
