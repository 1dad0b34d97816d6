/*
 * Checks Viewer's static view maths (LookAt fitting and ScaleAtPoint zooming) and its stack of
 * pushed transforms.
 */
using Quaneren.Presentation.Core.Rendering;
using SharpDX;
using Xunit;

namespace Quaneren.Tests.PresentationCore
{
    public class ViewerTests
    {
        /// <summary>
        /// Applies a SharpDX Matrix3x2 to a point, so each expected screen position can be read
        /// straight from the asserts.
        /// </summary>
        private static Vector2 Map(Matrix3x2 transform, float x, float y)
        {
            return Matrix3x2.TransformPoint(transform, new Vector2(x, y));
        }

        [Fact]
        public void LookAtCentresTheBoundsAndFlipsY()
        {
            // A square drawing in a view twice as wide as high: the height sets the scale and the
            // width is padded equally on both sides.
            var transform = Viewer.LookAt(new RectangleF(0, 0, 200, 100), new RectangleF(0, 0, 100, 100));

            // The scale is min(200/100, 100/100) = 1, and the spare width of 100 is split into 50
            // on each side. The drawing's centre (50, 50) therefore lands at the view's centre
            // (100, 50).
            Assert.Equal(new Vector2(100, 50), Map(transform, 50, 50));
            // Y is flipped: the drawing's bottom-left corner (0, 0) maps to the bottom of the
            // view, y = 100.
            Assert.Equal(new Vector2(50, 100), Map(transform, 0, 0));
            Assert.Equal(new Vector2(150, 0), Map(transform, 100, 100));
        }

        [Fact]
        public void LookAtGivesALineATenthOfItsLengthAndIgnoresUnknownBounds()
        {
            var transform = Viewer.LookAt(new RectangleF(10, 20, 100, 100), new RectangleF(0, 0, 100, 0));

            // The zero height is replaced by a tenth of the length, 10. The scale is then
            // min(100/100, 100/10) = 1, and y = 0 lands at the view's vertical centre, 20 + 100/2
            // = 70.
            Assert.Equal(new Vector2(60, 70), Map(transform, 50, 0));
            Assert.Equal(new Vector2(10, 70), Map(transform, 0, 0));

            // Infinite bounds give the identity transform.
            Assert.True(Viewer.LookAt(new RectangleF(0, 0, 200, 100), RectangleF.Infinite).IsIdentity);
            // A view with zero width also gives the identity transform.
            Assert.True(Viewer.LookAt(new RectangleF(0, 0, 0, 100), new RectangleF(0, 0, 10, 10)).IsIdentity);
        }

        [Fact]
        public void ScalingAtAPointKeepsThatPointInPlace()
        {
            var start = Viewer.LookAt(new RectangleF(0, 0, 200, 100), new RectangleF(0, 0, 100, 100));
            var pointUnderCursor = new Vector2(120, 30);

            // Zooms by 1.5 about a screen point.
            var zoomed = Viewer.ScaleAtPoint(start, pointUnderCursor, 1.5f);

            // Inverting the starting transform finds the canvas point under the cursor. After
            // zooming, that point must map back to the same screen position.
            var canvasPoint = Map(Matrix3x2.Invert(start), pointUnderCursor.X, pointUnderCursor.Y);
            var moved = Map(zoomed, canvasPoint.X, canvasPoint.Y);
            Assert.Equal(pointUnderCursor.X, moved.X, 3);
            Assert.Equal(pointUnderCursor.Y, moved.Y, 3);
            // ScaleAtPoint multiplies the existing scale by the factor rather than replacing it.
            Assert.Equal(1.5f * start.ScaleVector.X, zoomed.ScaleVector.X, 3);
        }

        [Fact]
        public void PopRestoresTheLatestPushedTransform()
        {
            // A Viewer built with null is enough to test the transform stack.
            var viewer = new Viewer(null);
            viewer.Transform = Matrix3x2.Translation(1, 0);
            viewer.Push();
            viewer.Transform = Matrix3x2.Translation(2, 0);
            viewer.Push();
            viewer.Transform = Matrix3x2.Translation(3, 0);

            // Pop works last in, first out: the first Pop restores the transform pushed last, (2,
            // 0), and the next restores (1, 0).
            viewer.Pop();
            Assert.Equal(Matrix3x2.Translation(2, 0), viewer.Transform);
            viewer.Pop();
            Assert.Equal(Matrix3x2.Translation(1, 0), viewer.Transform);
        }
    }
}
