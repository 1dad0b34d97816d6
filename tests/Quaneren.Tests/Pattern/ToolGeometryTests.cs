using System;
using System.Collections.Generic;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Pattern;
using Quaneren.Presentation.Pattern.Elements;
using Xunit;

namespace Quaneren.Tests.PatternEditor
{
    public class ToolGeometryTests
    {
        // The duplicate-offset tool multiplies its offset by EntityHelpers.GetSign of the cursor
        // point and hands it to Core's offset, which for a line expands it by that signed width:
        // the copy must land on the side the cursor is on.
        [Theory]
        [InlineData(3.0)]
        [InlineData(-3.0)]
        public void OffsetSignPutsTheCopyOnTheCursorSide(double cursorY)
        {
            var line = new Line2d(new Point2d(0, 0), new Point2d(10, 0));
            var path = new Poly2d(new[] { line.A, line.B }, false);

            var sign = EntityHelpers.GetSign(path, new Point2d(5, cursorY));
            var copy = line.Expand(2 * sign, false, false);

            Assert.Equal(2 * Math.Sign(cursorY), copy.A.Y, 6);
            Assert.Equal(2 * Math.Sign(cursorY), copy.B.Y, 6);
        }

        // Dragging a point of a polyline or spline keeps it at least 0.0195 from its neighbours:
        // too close to one it is pushed away along the drag, and the drag is refused when that
        // push brings it too close to the other neighbour.
        [Fact]
        public void DraggedPointKeepsTheMinimumLengthToItsNeighbours()
        {
            var points = new List<Point2d> { new Point2d(0, 0), new Point2d(1, 0), new Point2d(2, 0) };
            var crowded = new List<Point2d> { new Point2d(0, 0), new Point2d(1, 0), new Point2d(0.03, 0) };

            var pushed = points.GetPointConstrainedToMinimumLength(1, new Point2d(0.01, 0));
            var refused = crowded.GetPointConstrainedToMinimumLength(1, new Point2d(0.01, 0));
            var end = points.GetPointConstrainedToMinimumLength(2, new Point2d(1, 0.005));
            var free = points.GetPointConstrainedToMinimumLength(1, new Point2d(1, 0.5));

            Assert.Equal(0.0195, pushed.Value.X, 6);
            Assert.Equal(0, pushed.Value.Y, 6);
            Assert.Null(refused);
            Assert.Equal(0.0195, end.Value.Y, 6);
            Assert.Equal(new Point2d(1, 0.5), free.Value);
        }
    }
}
