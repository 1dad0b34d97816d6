/*
 * Runs PolygonClipper on closed, axis-aligned squares. An intersection must yield one outer
 * polygon with the bounds of the overlap. A difference with a contained square must give a result
 * tree whose single outer node owns a single hole child. Paths are added with AddPath as Subject
 * or Clip, and then Execute builds the tree that the assertions walk.
 */
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Geometry.Clipping;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class ClippingTests
    {
        /// <summary>
        /// Lists the corners counter-clockwise, starting at the lower-left corner (x,y), with side
        /// length size.
        /// </summary>
        private static Point2d[] Square(double x, double y, double size) =>
            new[] { new Point2d(x, y), new Point2d(x + size, y), new Point2d(x + size, y + size), new Point2d(x, y + size) };

        [Fact]
        public void IntersectionOfOverlappingSquaresIsTheirCommonSquare()
        {
            var clipper = new PolygonClipper(ClipperOptions.None);
            clipper.AddPath(new PolygonPath(Square(0, 0, 2)), PolyType.Subject, true);
            clipper.AddPath(new PolygonPath(Square(1, 1, 2)), PolyType.Clip, true);

            Assert.True(clipper.Execute(ClipType.Intersection, PolyFillType.NonZero, PolyFillType.NonZero, out var tree));

            // AllPolys flattens the tree, so hole nodes are filtered out before the outer rings
            // are counted.
            var outer = tree.AllPolys.Where(p => !p.IsHoleNode()).ToList();
            Assert.Single(outer);
            // The squares (0,0)-(2,2) and (1,1)-(3,3) overlap in (1,1)-(2,2). ToPoint2d turns the
            // clipper's vertices back into Point2d before the bounds are taken.
            var bounds = new RectangularBounds(outer[0].Polygon.Select(p => p.ToPoint2d()));
            Assert.Equal(1.0, bounds.Min.X, 6);
            Assert.Equal(2.0, bounds.Max.X, 6);
            Assert.Equal(1.0, bounds.Min.Y, 6);
            Assert.Equal(2.0, bounds.Max.Y, 6);
        }

        [Fact]
        public void DifferenceWithAnInnerSquareLeavesAHole()
        {
            var clipper = new PolygonClipper();
            clipper.AddPath(new PolygonPath(Square(0, 0, 4)), PolyType.Subject, true);
            clipper.AddPath(new PolygonPath(Square(1, 1, 1)), PolyType.Clip, true);

            Assert.True(clipper.Execute(ClipType.Difference, PolyFillType.NonZero, PolyFillType.NonZero, out var tree));

            // The 1x1 square lies strictly inside the 4x4 one, so the difference is the outer ring
            // with the inner square nested beneath it as a hole.
            Assert.Single(tree.Children);
            Assert.False(tree.Children[0].IsHoleNode());
            Assert.Single(tree.Children[0].Children);
            Assert.True(tree.Children[0].Children[0].IsHoleNode());
        }
    }
}
