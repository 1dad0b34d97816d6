/*
 * Measures two cubic Bezier2d curves against exact shapes. One is straight, with evenly spaced
 * collinear controls, so its length and closest-point projection must match its chord. The other
 * is the usual four-point approximation of a quarter unit circle, whose midpoint, curvature and
 * length must stay near the circle's values.
 */
using System;
using Quaneren.Core.Geometry;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class BezierMeasureTests
    {
        [Fact]
        public void StraightBezierIsAsLongAsItsChordAndProjectsPointsOntoIt()
        {
            // Controls at x=0, 1, 2, 3 make the curve x=3t, y=0. The point (1.5,1) therefore
            // projects to t=0.5, giving (1.5,0).
            var straight = new Bezier2d(new Point2d(0, 0), new Point2d(1, 0), new Point2d(2, 0), new Point2d(3, 0));

            var closest = straight.AtT(straight.GetClosestTval(new Point2d(1.5, 1)));

            Assert.Equal(3.0, straight.GetArcLength(), 6);
            Assert.Equal(1.5, closest.X, 6);
            Assert.Equal(0.0, closest.Y, 9);
        }

        [Fact]
        public void QuarterCircleBezierBendsWithTheCircle()
        {
            // This is the handle length at which the cubic's midpoint lands on the unit circle, as
            // the radius check below confirms.
            const double k = 0.5522847498;
            var quarter = new Bezier2d(new Point2d(1, 0), new Point2d(1, k), new Point2d(k, 1), new Point2d(0, 1));

            var middle = quarter.AtT(0.5);

            Assert.Equal(1.0, Math.Sqrt(middle.X * middle.X + middle.Y * middle.Y), 3);
            // |B' x B''| / |B'|^3 at t = 0.5 for this control polygon.
            Assert.Equal(0.9937576452, Math.Abs(quarter.CurvaturePair(0.5).Curvature), 6);
            // Only three decimals are asked, since the cubic approximates the quarter arc of
            // length pi/2 rather than tracing it.
            Assert.Equal(Math.PI / 2, quarter.GetArcLength(), 3);
        }
    }
}
