/*
 * Checks the Ellipse2d reached through the OldCadShot alias: where a horizontal line crosses a
 * full ellipse, and where an interpolated partial ellipse ends.
 */
extern alias OldCadShot;

using System;
using Quaneren.Core.Geometry;
using Xunit;
using OldEllipse = OldCadShot::Quaneren.Mathematics.Ellipse2d;
using OldInterval = OldCadShot::Quaneren.Mathematics.Interval<double>;

namespace Quaneren.Tests.Core
{
    public class OldEllipseTests
    {
        [Fact]
        public void ALineBelowTheCentreCrossesAFullEllipseTwice()
        {
            // The radii are 2 and 1, and the angle runs from 0 through 2π, so the ellipse is
            // closed.
            var ellipse = new OldEllipse(new Point2d(0, 0), 2, 1, 0, 0, 2 * Math.PI);

            // The t interval [0,1] spans the whole ellipse. The line y = −0.5 lies inside the y
            // range of −1 to 1, so it crosses twice.
            var roots = ellipse.RootsY(OldInterval.Closed(0, 1), -0.5);

            Assert.Equal(2, roots.Length);
            Assert.All(roots, t => Assert.Equal(-0.5, ellipse.AtT(t).Y, 9));
        }

        [Fact]
        public void AHalfEllipseStartingBelowTheXAxisInterpolatesToItsEnd()
        {
            // This arc starts at angle −π/2, the point (0,−1), and runs to (0,1), which is angle
            // π/2.
            var ellipse = new OldEllipse(new Point2d(0, 0), 5, 1, 0, -Math.PI / 2, Math.PI);

            var poly = ellipse.GetInterpolatedCurve(0.01, true);

            // The last interpolated point must be the arc's end (0,1) and not a point short of it.
            Assert.True(poly[poly.Count - 1].IsWithinCircle(new Point2d(0, 1), 1e-9));
        }
    }
}
