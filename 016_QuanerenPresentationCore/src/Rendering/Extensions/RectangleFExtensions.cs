/*
 * Grows accumulated bounds by a geometry or a rectangle and converts between SharpDX RectangleF,
 * WPF Rect and RectangularBounds. RectangleF.Infinite serves as the starting value: the first
 * valid bounds replace it instead of being unioned with it. Any input that would produce NaN or
 * infinite coordinates is ignored, and in that case the current bounds come back unchanged.
 */
using System.Windows;
using Quaneren.Core.Geometry;
using SharpDX;
using SharpDX.Direct2D1;
using Geometry = SharpDX.Direct2D1.Geometry;

namespace Quaneren.Presentation.Core.Rendering.Extensions
{
    public static class RectangleFExtensions
    {
        /// <summary>
        /// True if any coordinate or size component is NaN or infinite.
        /// </summary>
        private static bool IsInvalidBounds(RectangleF bounds)
        {
            return (
                float.IsNaN(bounds.X) ||
                float.IsNaN(bounds.Y) ||
                float.IsNaN(bounds.Width) ||
                float.IsNaN(bounds.Height) ||
                float.IsInfinity(bounds.X) ||
                float.IsInfinity(bounds.Y) ||
                float.IsInfinity(bounds.Width) ||
                float.IsInfinity(bounds.Height)
            );
        }

        public static RectangleF Union(this RectangleF currentBounds, Geometry geometry, float strokeWidth = 1)
        {
            // The bounds are widened by the stroke width, so the drawn outline is included and not
            // just the geometry itself.
            var widened = geometry.GetWidenedBounds(strokeWidth);
            // Converts edges into a size, e.g. Left 2 and Right 10 give width 8.
            var elementBounds = new RectangleF(widened.Left, widened.Top, widened.Right - widened.Left, widened.Bottom - widened.Top);

            if (IsInvalidBounds(elementBounds))
            {
                return currentBounds;
            }

            return currentBounds == RectangleF.Infinite ? elementBounds : RectangleF.Union(currentBounds, elementBounds);
        }

        /// <summary>
        /// Empty and Infinite inputs are ignored, and so is any union whose result turns out
        /// invalid.
        /// </summary>
        public static RectangleF Union(this RectangleF currentBounds, RectangleF bounds, float strokeWidth = 1)
        {
            if (bounds == RectangleF.Empty || bounds == RectangleF.Infinite)
                return currentBounds;

            var newBounds = currentBounds == RectangleF.Infinite ? bounds : RectangleF.Union(currentBounds, bounds);

            return IsInvalidBounds(newBounds) ? currentBounds : newBounds;
        }

        public static Rect ToRect(this RectangleF rectangle)
        {
            return new Rect(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public static RectangleF ToRectangleF(this Rect bounds)
        {
            return new RectangleF((float)bounds.X, (float)bounds.Y, (float)bounds.Width, (float)bounds.Height);
        }

        public static RectangleF ToRectangleF(this RectangularBounds bounds)
        {
            // Min is taken as the top-left corner.
            return new RectangleF((float)bounds.Min.X, (float)bounds.Min.Y, (float)bounds.Width, (float)bounds.Height);
        }

        public static RectangularBounds ToRectangularBounds(this RectangleF rect)
        {
            // The corners are passed as top-left, top-right, bottom-left and bottom-right.
            return new RectangularBounds(
                rect.TopLeft.ToPoint2d(),
                rect.TopRight.ToPoint2d(),
                rect.BottomLeft.ToPoint2d(),
                rect.BottomRight.ToPoint2d()
            );
        }

    }
}
