/*
 * Checks Arc2d built from three points and from a fillet corner. The three-point constructor must
 * recover the centre, radius, length and midpoint of a known circle. Fillet must report success
 * with a tangent quarter circle for a right angle, and report failure when one leg has no
 * direction.
 */
using System;
using Quaneren.Core.Geometry;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class ArcTests
    {
        [Fact]
        public void ArcThroughThreePointsOfTheUnitCircleIsHalfOfIt()
        {
            // (1,0), (0,1) and (-1,0) lie on the unit circle, so the centre is (0,0) and the
            // radius 1. The arc through (0,1) sweeps 180 degrees, so its length is pi and its
            // midpoint at t=0.5 is (0,1).
            var arc = new Arc2d(new Point2d(1, 0), new Point2d(0, 1), new Point2d(-1, 0));

            Assert.Equal(1.0, arc.Radius, 9);
            Assert.Equal(0.0, arc.Center.X, 9);
            Assert.Equal(0.0, arc.Center.Y, 9);
            Assert.Equal(Math.PI, arc.GetArcLength(), 9);
            Assert.Equal(1.0, arc.AtT(0.5).Y, 9);
        }

        [Fact]
        public void FilletOfARightAngleIsAQuarterCircleTangentToBothLegs()
        {
            // The legs run from the corner (0,0) along +x and +y. A radius-1 circle tangent to
            // both has its centre at (1,1), and the fillet between the tangent points spans 90
            // degrees, a length of pi/2.
            var fillet = Arc2d.Fillet(1, new Point2d(3, 0), new Point2d(0, 0), new Point2d(0, 3));

            Assert.True(fillet.Success);
            var arc = fillet.Geometry;
            Assert.Equal(1.0, arc.Radius, 9);
            Assert.Equal(1.0, arc.Center.X, 9);
            Assert.Equal(1.0, arc.Center.Y, 9);
            Assert.Equal(Math.PI / 2, arc.GetArcLength(), 9);
        }

        [Fact]
        public void FilletOfCollinearLegsFails()
        {
            // The first leg point coincides with the corner, so that leg gives no direction to be
            // tangent to, and Fillet must come back with Success false.
            var fillet = Arc2d.Fillet(1, new Point2d(0, 0), new Point2d(0, 0), new Point2d(0, 3));

            Assert.False(fillet.Success);
        }
    }
}
