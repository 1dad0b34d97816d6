/*
 * Checks that the column comparer of figure collections is antisymmetric. Two collections with the
 * same left edge, in the same row, must compare in opposite ways when swapped.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Core.Plotting.Sorting;
using Quaneren.Core.Plotting.Sorting.Collections;
using Quaneren.Core.Plotting.Sorting.Sorters;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class ColumnSortingTests
    {
        [Fact]
        public void CollectionsInOneRowWithTheSameLeftEdgeCompareOppositeWaysRound()
        {
            // Builds a collection holding one figure with a single line from (0,0) to (right,1).
            // Every collection built this way starts at x = 0 and differs only in its right edge.
            FigureCollection Collection(double right)
            {
                var info = new PlotPatternInfo("p", false);
                var line = new LineEntity(Project.DefaultCutLayer, Project.DefaultSecondaryLayers, new Point2d(0, 0), new Point2d(right, 1));
                return new FigureCollection(info, new Figure(info, new EntityCollection(new Entity[] { line }), new Figure[0], new SortingOptions(), false, null));
            }
            var comparer = new ColumnFigureCollectionComparer(HorizontalOrder.Ascending, VerticalOrder.Ascending, false);
            FigureCollection a = Collection(2), b = Collection(3);

            // Compare(a, b) must equal −Compare(b, a), whatever the sign. A sort could go wrong if
            // both orders gave the same answer.
            Assert.Equal(-comparer.Compare(b, a), comparer.Compare(a, b));
        }
    }
}
