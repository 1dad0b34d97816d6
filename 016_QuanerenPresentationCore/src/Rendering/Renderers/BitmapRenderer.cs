/*
 * Renders off-screen into a WIC bitmap through a Direct2D WicRenderTarget and publishes each
 * finished frame to a WPF canvas as a frozen BitmapSource. InitializeRenderTarget must run before
 * RenderTarget is used, and running it again resizes by replacing the previous bitmap and target.
 * CommitRendering copies the pixels into a reusable byte buffer, reorders channels where needed,
 * and assigns the image through the canvas's DispatchAsync. CleanupSystem releases the native
 * objects, while Cleanup only clears the displayed image.
 */
namespace Quaneren.Presentation.Core.Rendering.Renderers
{
    using System.Drawing.Imaging;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Quaneren.Presentation.Core.Rendering.Actions;
    using Color = SharpDX.Color;
    using PixelFormat = System.Windows.Media.PixelFormat;
    using SharpDX.WIC;
    using SharpDX.Direct2D1;

    public class BitmapRenderer : Renderer
    {
        private SharpDX.WIC.Bitmap _bitmap;
        private byte[] _bytes;
        private WicRenderTarget _renderTarget;

        public BitmapRenderer(Canvas canvas) : base(canvas)
        {}

        public override SharpDX.Direct2D1.RenderTarget RenderTarget => _renderTarget;

        public override void InitializeSystem()
        {
        }

        public static bool HasMinimumFeatureLevel()
        {
            // Reports support only when ImageRenderer has a pixel target, because every bitmap and
            // render-target format here is taken from it.
            return ImageRenderer.PixelTarget != null;
        }

        public override void InitializeRenderTarget(BindTarget action)
        {
            // The old bitmap and target are disposed before being replaced, so repeated calls for
            // new sizes do not keep earlier native resources alive.
            _bitmap?.Dispose();
            _bitmap = new SharpDX.WIC.Bitmap(ResourceManager.ImagingFactory, action.Size.Width, action.Size.Height,
                                      ImageRenderer.PixelTarget.BitmapPixelFormat, BitmapCreateCacheOption.CacheOnLoad);

            SharpDX.Direct2D1.PixelFormat format = new SharpDX.Direct2D1.PixelFormat(ImageRenderer.PixelTarget.RenderPixelFormat, ImageRenderer.PixelTarget.AlphaMode);
            RenderTargetProperties renderProperties = new RenderTargetProperties(RenderTargetType.Default, format, 96, 96, RenderTargetUsage.None, FeatureLevel.Level_DEFAULT);

            _renderTarget?.Dispose();
            _renderTarget = new WicRenderTarget(ResourceManager.Direct2DFactory, _bitmap, renderProperties);
        }

        public override void CommitRendering()
        {
            PixelFormat pixelFormat = PixelFormats.Pbgra32;
            if (_bitmap.PixelFormat == SharpDX.WIC.PixelFormat.Format32bppBGR)
            {
                pixelFormat = PixelFormats.Bgr32;
            }

            int width = _bitmap.Size.Width;
            int height = _bitmap.Size.Height;

            // Both formats use 32 bits per pixel, so rows are packed at width * 4 bytes: 800 x 600
            // gives a stride of 3200 and a 1,920,000-byte buffer, which is reused while the size
            // stays the same.
            int bytesPerPixel = pixelFormat.BitsPerPixel / 8;
            int stride = width * bytesPerPixel;
            int numBytes = width * height * bytesPerPixel;

            if (_bytes == null || _bytes.Length != numBytes)
            {
                _bytes = new byte[numBytes];
            }

            _bitmap.CopyPixels(_bytes, stride);

            if (_bitmap.PixelFormat == SharpDX.WIC.PixelFormat.Format32bppPRGBA)
            {
                // Swaps bytes 0 and 2 of each pixel, turning RGBA order into the BGRA order that
                // Pbgra32 expects.
                for (int i = 0; i < _bytes.Length; i += bytesPerPixel)
                {
                    byte temp = _bytes[i];
                    byte temp2 = _bytes[i + 2];
                    _bytes[i] = temp2;
                    _bytes[i + 2] = temp;
                }
            }

            System.Windows.Media.Imaging.BitmapSource bitmap =
                System.Windows.Media.Imaging.BitmapSource.Create(width, height, 96, 96, pixelFormat, null, _bytes, stride);

            // Freezing makes the bitmap usable from the thread that runs the dispatched
            // assignment, not just the one that created it.
            bitmap.Freeze();

            Canvas.DispatchAsync(() => { Canvas.Source = bitmap; });
        }

        public override void CleanupSystem()
        {
            _bitmap?.Dispose();
            _bitmap = null;

            _renderTarget?.Dispose();
            _renderTarget = null;
        }

        public override void Cleanup()
        {
            Canvas.DispatchAsync(() => { Canvas.Source = null; });
        }
    }
}
