/*
 * Checks that GetTrimmedEntities clips a line that sticks out past both sides of a strip down to
 * one piece that spans the strip exactly.
 */
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Plotting;
using Xunit;

namespace Quaneren.Tests.Plotting
{
    public class PlottableEntityCollectionTests
    {
        [Fact]
        public void LineAcrossBothEdgesOfTheStripIsTrimmedToTheStrip()
        {
            // The line runs at y = 5 from x = −1 to x = 11, so 1 unit overhangs each side of the
            // strip.
            var line = new LineEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new Point2d(-1, 5), new Point2d(11, 5));
            // The strip is bounded only in X, from 0 to 10, with infinite Y. Only its two vertical
            // edges can cut the line.
            var strip = new RectangularBounds(new Point2d(0, double.NegativeInfinity), new Point2d(10, double.PositiveInfinity));

            var trimmed = PlottableEntityCollection.GetTrimmedEntities(new ContinuousEntity[] { line }, strip).ToList();

            var piece = Assert.Single(trimmed);
            // The bounds are compared to 6 decimal places, allowing for rounding at the
            // intersection points.
            Assert.Equal(0, piece.GetBounds().Min.X, 6);
            Assert.Equal(10, piece.GetBounds().Max.X, 6);
        }
    }
}
