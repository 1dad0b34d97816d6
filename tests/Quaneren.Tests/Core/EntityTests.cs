/*
 * Covers entity editing helpers. It tests FilletJoined on a poly and a line that share a corner,
 * and closure detection for an EntityCollection that ends with a stray point. It also tests
 * mirroring a fractional notch position when its path is reversed, and moving a CircleEntity's
 * centre.
 */
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Notches;
using Position = Quaneren.Core.Entities.Notches.Position;
using Quaneren.Core.Geometry;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class EntityTests
    {
        [Fact]
        public void FilletJoinedMovesTheCornerEndOfAPolyThatStartsAtTheCorner()
        {
            var poly = new PolyEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers,
                new[] { new Point2d(0, 0), new Point2d(0, 5), new Point2d(0, 10) });
            var line = new LineEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new Point2d(0, 0), new Point2d(10, 0));

            // The poly and the line meet at (0,0), where the poly starts, so the poly's start is
            // the end to trim. The test expects the shortened poly at index 0 and the fillet arc
            // at index 1.
            var result = EntityProcessor.FilletJoined(1, poly, line, new Point2d(0, 0)).ToList();

            var newPoly = (ContinuousEntity)result[0];
            var arc = (ContinuousEntity)result[1];
            // The poly's far end (0,10) must stay put. Its new start must land on one end of the
            // arc, whichever way the arc runs.
            Assert.True(newPoly.End.IsWithinCircle(new Point2d(0, 10), 1e-9));
            Assert.True(newPoly.Start.IsWithinCircle(arc.Start, 1e-9) || newPoly.Start.IsWithinCircle(arc.End, 1e-9));
        }

        [Fact]
        public void ClosedOutlineFollowedByAPointIsClosed()
        {
            var a = new Point2d(0, 0);
            var b = new Point2d(4, 0);
            var c = new Point2d(4, 2);
            // The three lines form the closed triangle a-b-c-a. IsClosed must still report true
            // when a PointEntity follows them.
            var entities = new EntityCollection(new Entity[]
            {
                new LineEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, a, b),
                new LineEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, b, c),
                new LineEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, c, a),
                new PointEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new Point2d(1, 1)),
            });

            Assert.True(entities.IsClosed);
        }

        [Fact]
        public void FractionalMiddlePositionReversesToTheMirroredPoint()
        {
            // 0.25 of length 8 past the middle is 6 from the start, so 2 from the new start:
            // 0.25 before the middle.
            var reversed = new Position(0.25, Placement.Middle, DistanceUnits.Fractional).ReversePosition(8);

            Assert.Equal(Placement.Middle, reversed.Placement);
            Assert.Equal(-0.25, reversed.Distance, 9);
        }

        [Fact]
        public void MovingACircleCenterKeepsItsRadius()
        {
            var circle = new CircleEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new Circle2d(new Point2d(0, 0), 2));

            // Setting Center alone must move the circle and leave Radius at 2.
            circle.Center = new Point2d(10, 0);

            Assert.Equal(2, circle.Radius, 9);
        }
    }
}
