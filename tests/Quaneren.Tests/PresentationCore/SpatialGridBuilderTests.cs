/*
 * Checks that SpatialGridBuilder handles bounds with zero height and still places an item in every
 * column its X range covers.
 */
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class SpatialGridBuilderTests
    {
        [Fact]
        public void FlatBoundsGiveOneRowThatHoldsTheItems()
        {
            // Everything lies on one horizontal line, so the bounds have no height.
            var builder = new SpatialGridBuilder(new RectangularBounds(new Point2d(0, 5), new Point2d(20, 5)));
            var grid = new SpatialGrid<string>(builder);

            // The item also has zero height and runs from x = 3 to x = 10.
            builder.AddToGrid(grid, "line", new RectangularBounds(new Point2d(3, 5), new Point2d(10, 5)));

            Assert.Equal(1, builder.Rows);
            // The item is found in 8 cells of the single row; the test counts across every column.
            Assert.Equal(8, Enumerable.Range(0, builder.Columns).Count(c => grid.GetCell(0, c).Contains("line")));
        }
    }
}
