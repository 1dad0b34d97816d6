/*
 * Checks Bezier2d intersection, splitting, bounds, arc length and fitting against one arch-shaped
 * cubic, plus the split of the Bezier2d reached through the OldCadShot alias. At t = 0.5 the arch
 * is at x = 6t²−4t³ = 1 and y = 6t(1−t) = 1.5. Since dx/dt = 12t(1−t) ≥ 0, x never turns back, so
 * a vertical line meets the arch at most once.
 */
extern alias OldCadShot;

using System;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Xunit;
using OldBezier = OldCadShot::Quaneren.Mathematics.Bezier2d;

namespace Quaneren.Tests.Core
{
    public class BezierTests
    {
        /// <summary>
        /// An arch from (0,0) up to height 1.5 at x = 1 and back down at (2,0).
        /// </summary>
        private static readonly Bezier2d Arch = new Bezier2d(new Point2d(0, 0), new Point2d(0, 2), new Point2d(2, 2), new Point2d(2, 0));

        [Fact]
        public void LineCrossesArchTwiceSymmetrically()
        {
            var line = new Line2d(new Point2d(-1, 1), new Point2d(3, 1));

            // The line y = 1 meets the arch at two t values. These are turned into points and
            // sorted by X, and the arch is symmetric about x = 1, so their X values add up to 2.
            var points = Arch.IntersectLine(line, 1e-9).Select(Arch.AtT).OrderBy(p => p.X).ToList();

            Assert.Equal(2, points.Count);
            Assert.Equal(1.0, points[0].Y, 6);
            Assert.Equal(1.0, points[1].Y, 6);
            Assert.Equal(2.0, points[0].X + points[1].X, 6);
        }

        [Fact]
        public void CurveCurveIntersectionFindsWhereAVerticalCrossesTheArch()
        {
            var vertical = new LineCurve2d(new Line2d(new Point2d(0.7, -1), new Point2d(0.7, 3)));

            // Because x rises steadily along the arch, x = 0.7 gives exactly one t value.
            var tvals = Curve2d.GetIntersectionTvals(Arch, vertical, 1e-6);

            Assert.Single(tvals);
            var point = Arch.AtT(tvals[0]);
            Assert.Equal(0.7, point.X, 4);
            Assert.True(vertical.DistanceTo(point) < 1e-4);
        }

        [Fact]
        public void SplitPiecesJoinAtTheCutAndFollowTheCurve()
        {
            var pieces = Arch.Split(0.3);

            Assert.Equal(2, pieces.Count);
            var left = (Bezier2d)pieces[0];
            var right = (Bezier2d)pieces[1];
            Assert.True(left.End.IsWithinCircle(Arch.AtT(0.3), 1e-9));
            Assert.True(right.Start.IsWithinCircle(left.End, 1e-9));
            // The right piece covers t from 0.3 to 1 of the whole curve, so its t = 0.5 is 0.3 +
            // 0.5 × 0.7 = 0.65 on the arch.
            Assert.True(right.AtT(0.5).IsWithinCircle(Arch.AtT(0.65), 1e-9));
            Assert.Equal(Arch.GetArcLength(), left.GetArcLength() + right.GetArcLength(), 6);
        }

        [Fact]
        public void BoundsAreThoseOfTheCurveNotOfItsHandles()
        {
            var bounds = Arch.GetBounds();

            // The handles reach y = 2, but the curve only reaches 1.5. A bound taken from the
            // control points would fail here.
            Assert.Equal(1.5, bounds.Max.Y, 9);
            Assert.Equal(0.0, bounds.Min.Y, 9);
            Assert.Equal(2.0, bounds.Max.X, 9);
        }

        [Fact]
        public void FitReproducesTheCubicItsPointsCameFrom()
        {
            // 21 samples at t = 0, 0.05, …, 1 all lie on one cubic, so a good fit can match them
            // to well within 0.001.
            var poly = new Poly2d(Enumerable.Range(0, 21).Select(i => Arch.AtT(i / 20.0)));

            var free = Bezier2d.Fit(poly, Bezier2d.BezierFitStyle.Optimal, new PositiveDouble(0.001));
            var handles = Bezier2d.FitBezierHandles(Bezier2d.Fit(Arch.Start, Arch.V0, Arch.V1, Arch.End), poly, Bezier2d.BezierFitStyle.Handles, 0.001);

            Assert.True(free.MaxDeviation < 1e-3, "free fit deviates by " + free.MaxDeviation);
            Assert.True(handles.MaxDeviation < 1e-3, "handle fit deviates by " + handles.MaxDeviation);
            // The handle fit is also checked for recovering the arch's own start handle, to within
            // 0.01.
            Assert.True(handles.Curve.StartHandle.IsWithinCircle(Arch.StartHandle, 1e-2));
        }

        [Fact]
        public void OldBezierSplitAtTwoValuesCutsAtBothPointsOfTheWholeCurve()
        {
            var arch = new OldBezier(new Point2d(0, 0), new Point2d(0, 2), new Point2d(2, 2), new Point2d(2, 0));

            // Both values are t on the whole curve. If 0.5 were measured on the rest after the cut
            // at 0.25, the middle piece would end at t = 0.25 + 0.5 × 0.75 = 0.625 instead.
            var pieces = arch.Split(new[] { 0.25, 0.5 });

            Assert.Equal(3, pieces.Count);
            Assert.True(pieces[1].End.IsWithinCircle(arch.AtT(0.5), 1e-9));
        }
    }
}
