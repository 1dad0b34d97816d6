/*
 * Checks the two static conversions in HidePerimeterContainer between photo pixels and table
 * coordinates. Blank bitmaps supply the photo size. Halving builds a transform that only scales by
 * 0.5, so flipped and unflipped Y values give different results. The last test chains both
 * conversions to show that they undo each other.
 */
using System.Collections.Generic;
using System.Drawing;
using Plugin.HideShot.Perimeter;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Data;
using Xunit;

namespace Quaneren.Tests.Plugins
{
    /// <summary>
    /// The hide perimeter traced on the photo goes to the table through the vision transform: a
    /// calibrated transform counts photo rows upward, the default pixels-per-inch scale does not.
    /// </summary>
    public class HidePerimeterTransformTests
    {
        /// <summary>
        /// The scale is the only step, so the tests can predict results: X is halved, and Y is
        /// halved either before or after flipping.
        /// </summary>
        private static TransformContainer Halving(TransformResultType type)
        {
            var transform = new Transform2d();
            transform.Scale(0.5);
            return new TransformContainer(transform, type);
        }

        [Fact]
        public void CalibratedTransformFlipsPhotoRowsBeforeScaling()
        {
            // The bitmap's height of 100 is what the flip measures rows against, as the expected
            // numbers show.
            using (var image = new Bitmap(200, 100))
            {
                var table = HidePerimeterContainer.TransformPerimeterToTableLocation(
                    new List<Point2d> { new Point2d(20, 30), new Point2d(180, 90) }, image, Halving(TransformResultType.Success));

                // Point (20, 30): X becomes 20 × 0.5 = 10, and Y is flipped to 100 − 30 = 70 and
                // then halved to 35.
                Assert.Equal(10, table[0].X, 9);
                Assert.Equal(35, table[0].Y, 9);
                // Point (180, 90): X becomes 90, and Y becomes (100 − 90) × 0.5 = 5.
                Assert.Equal(90, table[1].X, 9);
                Assert.Equal(5, table[1].Y, 9);
            }
        }

        [Fact]
        public void DefaultScaleKeepsPhotoRows()
        {
            using (var image = new Bitmap(200, 100))
            {
                var table = HidePerimeterContainer.TransformPerimeterToTableLocation(
                    new List<Point2d> { new Point2d(20, 30) }, image, Halving(TransformResultType.Default));

                // With TransformResultType.Default there is no flip, so (20, 30) just halves to
                // (10, 15).
                Assert.Equal(10, table[0].X, 9);
                Assert.Equal(15, table[0].Y, 9);
            }
        }

        [Fact]
        public void TablePerimeterComesBackToTheSamePhotoPixels()
        {
            using (var image = new Bitmap(400, 300))
            {
                // Scale 0.01 and translation (12, −4) give a non-trivial transform, so an inverse
                // that skipped either step, or skipped the flip, would fail.
                var transform = new Transform2d();
                transform.Scale(0.01);
                transform.Translate(12, -4);
                var container = new TransformContainer(transform, TransformResultType.Success);
                var perimeter = new List<Point2d> { new Point2d(10, 20), new Point2d(390, 25), new Point2d(200, 280) };

                // Table to pixel must invert pixel to table on the 400 × 300 bitmap, to 6 decimal
                // places.
                var pixels = HidePerimeterContainer.TransformPerimeterToPixelLocation(
                    HidePerimeterContainer.TransformPerimeterToTableLocation(perimeter, image, container), image, container);

                for (var i = 0; i < perimeter.Count; i++)
                {
                    Assert.Equal(perimeter[i].X, pixels[i].X, 6);
                    Assert.Equal(perimeter[i].Y, pixels[i].Y, 6);
                }
            }
        }
    }
}
