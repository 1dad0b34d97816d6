/*
 * Checks ConcurrentCopyBoundsList, which is filled here through a collection initializer with one
 * entry per set of copy bounds. SortByMinimumBounds orders the entries by left edge and breaks
 * ties by copy id. Remove drops every entry of a copy at once and reports whether it found any.
 */
using System;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Plotting.Projection;
using Xunit;

namespace Quaneren.Tests.Nesting
{
    /// <summary>
    /// The projector image keeps the copies still to be cut ordered left to right; its first entry
    /// is where the remaining work starts.
    /// </summary>
    public class ProjectorCopyBoundsTests
    {
        private static RectangularBounds Bounds(double minX, double maxX) =>
            new RectangularBounds(new Point2d(minX, 0), new Point2d(maxX, 1));

        [Fact]
        public void RemainingCopiesAreOrderedByLeftEdgeThenIdAndRemovedPerCopy()
        {
            var first = new Guid("00000000-0000-0000-0000-000000000001");
            var second = new Guid("00000000-0000-0000-0000-000000000002");
            var third = new Guid("00000000-0000-0000-0000-000000000003");
            var list = new ConcurrentCopyBoundsList
            {
                new CopyBoundsInfo(third, Bounds(5, 9)),
                new CopyBoundsInfo(second, Bounds(2, 4)),
                new CopyBoundsInfo(first, Bounds(2, 3)),
                new CopyBoundsInfo(second, Bounds(7, 8)),
            };

            // Two entries share a left edge of 2, so the id decides between them: first comes
            // before second. The second copy's other bounds, starting at 7, then follow third at
            // 5.
            list.SortByMinimumBounds();

            Assert.Equal(new[] { first, second, third, second }, list.Select(b => b.CopyId));
            Assert.True(list.Remove(second));
            Assert.Equal(new[] { first, third }, list.Select(b => b.CopyId));
            // Once the copy is gone, a second Remove finds nothing and returns false.
            Assert.False(list.Remove(second));
        }
    }
}
