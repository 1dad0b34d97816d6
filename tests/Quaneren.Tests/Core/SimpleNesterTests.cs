/*
 * Runs SimpleNester on four boxes placed at scattered positions. It checks that the placed copies
 * stay within a custom stack height, do not overlap, start at the origin and keep their widths and
 * values. Box meets the Nestable contract with fixed bounds, and its Place returns a new box
 * shifted by the offset.
 */
using System;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Nesting.SimpleNester;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class SimpleNesterTests
    {
        /// <summary>
        /// A rectangle standing for any nestable item.
        /// </summary>
        private class Box : Nestable<string>
        {
            private readonly RectangularBounds _bounds;

            public Box(string name, double x, double y, double width, double height) : base(name)
            {
                _bounds = new RectangularBounds(new Point2d(x, y), new Point2d(x + width, y + height));
            }

            public override RectangularBounds GetBounds() => _bounds;

            /// <summary>
            /// The width and height are kept and only the minimum corner moves. For example, a box
            /// at (50,50) placed with offset (-50,-50) lands at the origin. The group argument is
            /// ignored.
            /// </summary>
            public override Nestable<string> Place(Point2d offset, Guid? group) =>
                new Box(Value, _bounds.Min.X + offset.X, _bounds.Min.Y + offset.Y, _bounds.Width, _bounds.Height);
        }

        /// <summary>
        /// Overlap is strict, with a 1e-9 margin, so boxes that only share an edge do not count as
        /// overlapping.
        /// </summary>
        private static bool Overlap(RectangularBounds a, RectangularBounds b) =>
            a.Min.X < b.Max.X - 1e-9 && b.Min.X < a.Max.X - 1e-9 && a.Min.Y < b.Max.Y - 1e-9 && b.Min.Y < a.Max.Y - 1e-9;

        [Fact]
        public void ItemsAreStackedUpToTheCustomHeightWithoutOverlapping()
        {
            var boxes = new[] { new Box("a", 50, 50, 4, 3), new Box("b", -7, 2, 2, 2), new Box("c", 0, 0, 3, 2), new Box("d", 9, 9, 1, 1) };
            SimpleNesterResult<string> reported = null;

            // The callback stores the result it is handed, which must be the same object Run
            // returns. With UseCustomHeight and 6, every placed box has to lie between y 0 and 6.
            var result = SimpleNester<string>.Run(new SimpleNesterOptions<string>(
                boxes, null, true, 0.5, 0.5, SimpleNesterStackOption.UseCustomHeight, 6, r => reported = r));

            Assert.Same(result, reported);
            Assert.Equal(boxes.Length, result.Results.Count);
            var placed = result.Results.Values.Select(b => b.GetBounds()).ToList();
            Assert.All(placed, b => Assert.True(b.Min.Y >= 0 && b.Max.Y <= 6 + 1e-9));
            for (var i = 0; i < placed.Count; i++)
                for (var j = i + 1; j < placed.Count; j++)
                    Assert.False(Overlap(placed[i], placed[j]));
            Assert.Equal(0, result.Bounds.Min.X, 10);
            Assert.Equal(0, result.Bounds.Min.Y, 10);
            // Keys are the original boxes and values are their placed copies, so each pair must
            // have the same width and value.
            foreach (var pair in result.Results)
            {
                Assert.Equal(pair.Key.GetBounds().Width, pair.Value.GetBounds().Width, 10);
                Assert.Equal(pair.Key.Value, pair.Value.Value);
            }
        }
    }
}
