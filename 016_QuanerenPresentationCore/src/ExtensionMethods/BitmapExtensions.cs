/*
 * Converts images between System.Drawing (GDI+) bitmaps and WPF BitmapSource objects, flattens an
 * image to 24-bit RGB, and recolors the visible pixels of a WPF bitmap. Each method returns a new
 * image that the caller owns and leaves its input as it was.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Quaneren.Presentation.Core.ExtensionMethods
{
    public static class BitmapExtensions
    {
        public static BitmapSource ToBitmapSource(this Bitmap source)
        {
            BitmapSource bitSrc = null;

            // GetHbitmap makes a GDI bitmap handle that the garbage collector does not free, so
            // the finally block deletes it whether or not the conversion succeeds.
            var hBitmap = source.GetHbitmap();

            try
            {
                // IntPtr.Zero means no palette, and Int32Rect.Empty converts the whole bitmap.
                bitSrc = Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    System.IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
            }
            catch (Win32Exception)
            {
                // A failed conversion gives null instead of an exception, so callers have to check
                // the result.
                bitSrc = null;
            }
            finally
            {
                NativeMethods.DeleteObject(hBitmap);
            }

            return bitSrc;
        }

        public static Bitmap ToDrawingBitmap(this BitmapSource image)
        {
            using (var ms = new MemoryStream())
            {
                var encoder = new BmpBitmapEncoder();
                var frame = BitmapFrame.Create(image);

                encoder.Frames.Add(frame);
                encoder.Save(ms);

                // A GDI+ Bitmap loaded from a stream needs that stream for its whole life. Copying
                // it into a second Bitmap lets the result outlive the MemoryStream that is
                // disposed here.
                using (var streamBitmap = new Bitmap(ms))
                {
                    return new Bitmap(streamBitmap);
                }
            }
        }

        public static Bitmap ToRgb(this Image image)
        {
            // Format24bppRgb has no alpha channel, so any transparency in the source is lost. The
            // source is drawn stretched to the same width and height.
            var bitmap = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.DrawImage(image, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }
            return bitmap;
        }

        public static BitmapSource ChangeMediaBitmapWithColor(this BitmapImage bitmapImage, Color color)
        {
            // The stride assumes four bytes per pixel. For example, a 16 by 16 image gives a
            // stride of 64 and an array of 1024 bytes.
            var stride = bitmapImage.PixelWidth * 4;
            var arraySize = bitmapImage.PixelHeight * stride;
            var pixels = new byte[arraySize];

            bitmapImage.CopyPixels(pixels, stride, 0);

            // Change icon color
            for (var i = 0; i < arraySize; i += 4)
            {
                var a = i;
                var r = i + 1;
                var g = i + 2;
                var b = i + 3;
                // Each pixel is read as four bytes in B, G, R, A order, the Bgra32 layout the
                // result is created with, so the byte at offset 3 is alpha. A pixel with any
                // nonzero alpha gets the color's blue, green and red at offsets 0, 1 and 2 and
                // keeps its alpha. Fully transparent pixels stay as they are.
                if (pixels[b] != 0)
                {
                    pixels[a] = color.B;
                    pixels[r] = color.G;
                    pixels[g] = color.R;
                }
            }

            // The result is a new 96-DPI Bgra32 bitmap built from the copied pixels.
            return BitmapSource.Create(
                bitmapImage.PixelWidth, bitmapImage.PixelHeight, 96, 96,
                System.Windows.Media.PixelFormats.Bgra32,
                null,
                pixels,
                stride);
        }
    }
}
