/*
 * Computes bounds centred on the origin that match an image's size, for both WPF image sources and
 * GDI+ bitmaps.
 */
using Quaneren.Core.Geometry;
using System.Drawing;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class ImageExtensions
    {
        public static RectangularBounds GetBounds(this ImageSource image)
        {
            // For example, a 200 by 100 image gives corners (-100, -50) and (100, 50). ImageSource
            // sizes are in device-independent units, and Bitmap sizes are in pixels.
            var hx = image.Width * 0.5;
            var hy = image.Height * 0.5;

            return new RectangularBounds(new[] { new Point2d(-hx, -hy), new Point2d(hx, hy) });
        }

        public static RectangularBounds GetBounds(this Bitmap image)
        {
            var hx = image.Width * 0.5;
            var hy = image.Height * 0.5;

            return new RectangularBounds(new[] { new Point2d(-hx, -hy), new Point2d(hx, hy) });
        }
    }
}
