/*
 * Converts bitmaps between Direct2D, WPF, GDI+ and WIC forms. Clone copies a Direct2D bitmap into
 * a new bitmap on a given render target. The two ToWicBitmap overloads copy pixel data into WIC
 * bitmaps created from ResourceManager.ImagingFactory, and the caller owns every bitmap they
 * return.
 */
using System.Windows.Media.Imaging;
using SharpDX.Direct2D1;
using SharpDX.WIC;

namespace Quaneren.Presentation.Core.Rendering.Extensions
{
    public static class BitmapExtensions
    {
        public static SharpDX.Direct2D1.Bitmap Clone(this SharpDX.Direct2D1.Bitmap bitmap, RenderTarget renderTarget)
        {
            // The clone has the source's pixel size and pixel format but belongs to the given
            // render target.
            var clone = new SharpDX.Direct2D1.Bitmap(renderTarget, bitmap.PixelSize, new SharpDX.Direct2D1.BitmapProperties(bitmap.PixelFormat));
            clone.CopyFromBitmap(bitmap);

            return clone;
        }

        public static SharpDX.WIC.Bitmap ToWicBitmap(this BitmapImage bitmapImage)
        {
            // Bytes per row, for example 100 px at 32 bits per pixel gives 400. The integer
            // division assumes that rows end on whole bytes.
            var stride = (bitmapImage.PixelWidth * bitmapImage.Format.BitsPerPixel) / 8;
            var size = bitmapImage.PixelHeight * stride;
            var pixels = new byte[size];

            bitmapImage.CopyPixels(pixels, stride, 0);

            // The loop steps 4 bytes at a time and swaps the first and third byte of each pixel,
            // which turns BGRA order into the RGBA order of the target format.
            if (ImageRenderer.PixelTarget.BitmapPixelFormat == SharpDX.WIC.PixelFormat.Format32bppPRGBA)
            {
                for (var i = 0; i < size; i += 4)
                {
                    var r = pixels[i];
                    var b = pixels[i + 2];
                    pixels[i] = b;
                    pixels[i + 2] = r;
                }
            }

            return SharpDX.WIC.Bitmap.New(ResourceManager.ImagingFactory, bitmapImage.PixelWidth, bitmapImage.PixelHeight,
                ImageRenderer.PixelTarget.BitmapPixelFormat, pixels, stride);
        }

        /// <summary>
        /// WIC copies the premultiplied pixels of the locked GDI+ bitmap.
        /// </summary>
        public static SharpDX.WIC.Bitmap ToWicBitmap(this System.Drawing.Bitmap bitmap)
        {
            // In memory, GDI+ 32bppPArgb is laid out as B, G, R, A, which matches the WIC
            // 32bppPBGRA format used below.
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            try
            {
                return new SharpDX.WIC.Bitmap(ResourceManager.ImagingFactory, bitmap.Width, bitmap.Height,
                    SharpDX.WIC.PixelFormat.Format32bppPBGRA, new SharpDX.DataRectangle(data.Scan0, data.Stride), data.Stride * bitmap.Height);
            }
            finally
            {
                // Unlocking in finally releases the GDI+ bitmap even if creating the WIC bitmap
                // throws.
                bitmap.UnlockBits(data);
            }
        }
    }
}
