/*
 * Exercises Copy, Pattern, DrillHoleEntity and SubPoly from the assembly referenced under the
 * OldCadShot extern alias. The using aliases give each of these types an Old prefix so they don't
 * clash with the Quaneren.Core types of the same names. Each test builds one object, changes a
 * property or calls a method, and checks a derived value: the rotation taken from the pattern, the
 * bounds after a flip or a change to the drill vector, and the points a sub-poly walks.
 */
extern alias OldCadShot;

using System.Linq;
using Quaneren.Core.Geometry;
using Xunit;
using OldCopy = OldCadShot::Quaneren.Core.Copy;
using OldPattern = OldCadShot::Quaneren.Core.Pattern;
using OldPolyEntity = OldCadShot::Quaneren.Core.PolyEntity;
using OldDrillHoleEntity = OldCadShot::Quaneren.Core.DrillHoleEntity;
using OldNestingConstraints = OldCadShot::Quaneren.Core.NestingConstraints;
using OldConstraint = OldCadShot::Quaneren.Core.Constraint;
using OldPoly2d = OldCadShot::Quaneren.Mathematics.Poly2d;
using OldSubPoly = OldCadShot::Quaneren.Core.Table.SubPoly;

namespace Quaneren.Tests.OldCadShot
{
    public class ModelTests
    {
        [Fact]
        public void OldCopyWithoutRotationTakesThePatternRotationOnce()
        {
            var pattern = new OldPattern { Rotation = 0.5 };
            pattern.NestingConstraints = new OldNestingConstraints { InitialAngleFromPattern = true, Constraint = OldConstraint.RotationNotAllowed };

            // With InitialAngleFromPattern set and rotation not allowed, the copy's rotation must
            // equal the pattern's 0.5, not twice that value.
            var copy = new OldCopy(pattern);

            Assert.Equal(0.5, copy.ActualRotation, 9);
        }

        [Fact]
        public void OldCopyPerimeterFollowsAFlip()
        {
            var pattern = new OldPattern();
            pattern.Entities.Add(new OldPolyEntity(new[] { new Point2d(1, 0), new Point2d(4, 0), new Point2d(4, 2), new Point2d(1, 2), new Point2d(1, 0) }));
            pattern.MakePerimBox();
            var copy = new OldCopy(pattern) { ThinPerimeterForNesting = false };
            var before = copy.MinMax;

            copy.Flipped = !copy.Flipped;

            // The rectangle spans x from 1 to 4, so after the flip its left edge is expected at
            // -4, the mirror of the old right edge about x = 0.
            Assert.Equal(-before.Max.X, copy.MinMax.Min.X, 9);
        }

        [Fact]
        public void OldDrillHoleBoundsFollowItsRadius()
        {
            var hole = new OldDrillHoleEntity(new Point2d(5, 5), 0.5);
            Assert.Equal(5.5, hole.MinMax.Max.X, 9);

            hole.Vector = new Point2d(1, 0);

            // A radius of 0.5 about x = 5 gives a right edge of 5.5; once the vector (1, 0) is
            // set, the right edge is expected at 6.
            Assert.Equal(6, hole.MinMax.Max.X, 9);
        }

        [Fact]
        public void OldSubPolyWrapsPastTheLastPointAndReversesToTheSamePoints()
        {
            var square = new OldPoly2d(new Point2d(0, 0), new Point2d(4, 0), new Point2d(4, 4), new Point2d(0, 4));
            // From the right side round the end of the source to the bottom: points 2, 3 and 0.
            var part = new OldSubPoly(square, 2, 1, new Point2d(4, 2), new Point2d(2, 0));

            // The walk starts and ends at the two given points and wraps from the last vertex back
            // to the first. The reverse must give the same five points in reversed order.
            var forward = part.ToArray();

            Assert.Equal(new[] { new Point2d(4, 2), new Point2d(4, 4), new Point2d(0, 4), new Point2d(0, 0), new Point2d(2, 0) }, forward);
            Assert.Equal(forward.Reverse().ToArray(), part.GetReverse().ToArray());
        }
    }
}
