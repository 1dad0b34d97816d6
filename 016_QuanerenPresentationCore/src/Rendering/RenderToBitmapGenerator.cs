/*
 * Renders render descriptions offscreen into a Direct2D target backed by a WIC bitmap and returns
 * the pixels as a frozen WPF image. The constructor sizes the bitmap and target once. Each
 * GetImage call picks or builds a view, draws the visible descriptions in z order between
 * BeginDraw and EndDraw, copies the pixels out and wraps them in a BitmapSource. The bitmap,
 * render target and bitmap dictionary live as long as the generator and are released by Dispose,
 * so one instance can serve many GetImage calls of the same size.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quaneren.Presentation.Core.Rendering.Elements;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.WIC;
using PixelFormat = System.Windows.Media.PixelFormat;
using ImageSource = System.Windows.Media.ImageSource;

namespace Quaneren.Presentation.Core.Rendering
{
    public class RenderToBitmapGenerator : IDisposable
    {
        private readonly int _renderWidth;
        private readonly int _renderHeight;

        private SharpDX.WIC.Bitmap _bitmap; //image to render to on default target.
        private readonly RenderTargetBitmapDictionary _bitmaps;
        private WicRenderTarget _renderTarget;
        private bool _isDisposed = false;

        /// <summary>
        /// White with zero alpha, so cleared areas come out transparent in the result image.
        /// </summary>
        private readonly Color4 _clearColor = new Color4(Color3.White, 0f);

        /// <summary>
        /// Stroke width handed to the Viewer that builds a default view when GetImage receives no
        /// view.
        /// </summary>
        public float StrokeWidth { get; set; } = 1f;

        public RenderToBitmapGenerator(Size2 imageSize)
        {
            // The bitmap and render target formats both come from ImageRenderer.PixelTarget, so
            // construction cannot proceed without it.
            if (ImageRenderer.PixelTarget == null){
                throw new InvalidOperationException("Can not construct generator, no pixel target found.");
            }

            _renderWidth = imageSize.Width;
            _renderHeight = imageSize.Height;

            // Bitmap dimensions are the requested size multiplied by the current horizontal DPI
            // scale and truncated; for example, 100 by 50 at a scale of 1.5 gives 150 by 75.
            _bitmap = new SharpDX.WIC.Bitmap(
                ResourceManager.ImagingFactory,
                (int)(_renderWidth * WindowScaleManager.CurrentDpiScale.DpiScaleX),
                (int)(_renderHeight * WindowScaleManager.CurrentDpiScale.DpiScaleX),
                ImageRenderer.PixelTarget.BitmapPixelFormat,
                BitmapCreateCacheOption.CacheOnLoad);

            // The target is given the current DPI, so Direct2D maps its device-independent drawing
            // units onto the scaled pixel size of the bitmap.
            var gdiRenderProperties =
                new RenderTargetProperties(RenderTargetType.Default,
                    new SharpDX.Direct2D1.PixelFormat(ImageRenderer.PixelTarget.RenderPixelFormat,
                        ImageRenderer.PixelTarget.AlphaMode),
                    (int)WindowScaleManager.CurrentDpiScale.PixelsPerInchX, (int)WindowScaleManager.CurrentDpiScale.PixelsPerInchY,
                    RenderTargetUsage.None, SharpDX.Direct2D1.FeatureLevel.Level_DEFAULT
                );

            _renderTarget = new WicRenderTarget(ResourceManager.Direct2DFactory, _bitmap, gdiRenderProperties);
            _bitmaps = new RenderTargetBitmapDictionary();
        }

        public WicRenderTarget RenderTarget => _renderTarget;

        public AlternateElementMode AlternateElementMode { get; set; }
        public bool PrintFriendlyTextElements { get; set; } = false; // All text will be rendered as black

        /// <summary>
        ///     Allows exclusion of fill outlines from the rendering to image process
        /// </summary>
        public bool IgnoreFillOutlines { get; set; } = false;

        /// <summary>
        /// Chooses a fit-to-height view over a zoom-to-bounds view when GetImage builds its own
        /// view.
        /// </summary>
        public ZoomOrientation ZoomOrientation { get; set; }

        public ImageSource GetImage(RectangleF bounds, RenderDescriptions renderDescriptions, 
            List<SharpDX.Direct2D1.Brush> brushes, ScalableBrushes scalableBrushes = null, ConstantBrushes constantBrushes = null, 
            IEnumerable<object> renderingGroups = null, View? view = null, float viewPaddingX = 8f, float viewPaddingY = 8f)
        {
            bool isDrawing = false;
            try
            {
                // Without a caller view, the view fits bounds into the render size, with the given
                // padding on each side.
                if (view == null)
                {
                    var viewer = new Viewer(null, StrokeWidth);
                    var viewSize = new Size2F(_renderWidth, _renderHeight);
                    viewer.LeftPadding = viewPaddingX;
                    viewer.RightPadding = viewPaddingX;
                    viewer.TopPadding = viewPaddingY;
                    viewer.BottomPadding = viewPaddingY;
                    view = ZoomOrientation == ZoomOrientation.FitToHeight ? viewer.GetFitToHeightView(viewSize, bounds) : viewer.GetZoomToView(viewSize, bounds);
                }

                // A null group list becomes empty, so any description that names a rendering group
                // is then skipped. Descriptions without a group pass this filter.
                ReadOnlyCollection<object> rg = renderingGroups?.ToList().AsReadOnly();
                if (rg == null)
                {
                    rg = new ReadOnlyCollection<object>(new List<object>());
                }

                _renderTarget.BeginDraw();
                // Tracks whether EndDraw is still owed, so the catch block can close an open draw.
                isDrawing = true;
                _renderTarget.Clear(_clearColor);

                // Without constant brushes, a set built around a new black solid brush is used.
                var p = new RenderElementParameters(_renderTarget, _bitmaps, brushes,
                    scalableBrushes, constantBrushes ?? new ConstantBrushes(_renderTarget, new SharpDX.Direct2D1.SolidColorBrush(_renderTarget, Color4.Black)),
                    view.Value, AlternateElementMode, PrintFriendlyTextElements);

                // A description is skipped when it is hidden, when it is a fill outline and
                // IgnoreFillOutlines is set, or when its group is not in the given list.
                foreach (RenderDescription description in renderDescriptions.GetZOrdered(null))
                {
                    if (!description.IsVisible)
                    {
                        continue;
                    }

                    if (IgnoreFillOutlines && description.Flags.HasFlag(RenderDescriptionFlags.UsedAsFillOutline))
                    {
                        continue;
                    }

                    if (description.RenderingGroup != null && !rg.Contains(description.RenderingGroup))
                    {
                        continue;
                    }

                    Canvas.RenderElement(p, description);
                }

                // Cleared before EndDraw, so an EndDraw that throws is not repeated in the catch
                // block.
                isDrawing = false;
                _renderTarget.EndDraw();
                
                // Both WPF formats are 32 bits, so bytesPerPixel is 4, and a 200 pixel wide bitmap
                // has a stride of 800 bytes.
                PixelFormat format = PixelFormats.Pbgra32;
                if (_bitmap.PixelFormat == SharpDX.WIC.PixelFormat.Format32bppBGR)
                {
                    format = PixelFormats.Bgr32;
                }

                int width = _bitmap.Size.Width;
                int height = _bitmap.Size.Height;
                int bytesPerPixel = format.BitsPerPixel / 8;
                int stride = width * bytesPerPixel;

                var pixels = new byte[width * height * bytesPerPixel];
                _bitmap.CopyPixels(pixels, stride);

                // WIC RGBA byte order becomes the BGRA order of Pbgra32 by swapping the first and
                // third byte of each pixel; green and alpha stay in place.
                if (_bitmap.PixelFormat == SharpDX.WIC.PixelFormat.Format32bppPRGBA)
                {
                    for (int i = 0; i < pixels.Length; i += bytesPerPixel)
                    {
                        byte firstByte = pixels[i];
                        byte thirdByte = pixels[i + 2];
                        pixels[i] = thirdByte;
                        pixels[i + 2] = firstByte;
                    }
                }

                var result = System.Windows.Media.Imaging.BitmapSource.Create(
                    width,
                    height,
                    (int)WindowScaleManager.CurrentDpiScale.PixelsPerInchX,
                    (int)WindowScaleManager.CurrentDpiScale.PixelsPerInchY,
                    format,
                    null,
                    pixels,
                    stride);

                // Freezing makes the image immutable, which lets WPF use it from other threads.
                result.Freeze();

                return result;
            }
            catch (Exception)
            {
                // On any failure an open draw is ended, and SharpDX errors from that call are
                // ignored. GetImage then returns null instead of rethrowing.
                if (isDrawing)
                {
                    try
                    {
                        _renderTarget.EndDraw();
                    }
                    catch (SharpDXException)
                    {
                    }
                }
            }

            return null;
        }


        #region IDisposable Support
        

        /// <summary>
        /// Repeat calls do nothing. The render target is disposed before the bitmap it draws into.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _renderTarget?.Dispose();
            _renderTarget = null;

            _bitmap?.Dispose();
            _bitmap = null;

            _bitmaps.Dispose();
            _isDisposed = true;
        }
        #endregion
    }
}
