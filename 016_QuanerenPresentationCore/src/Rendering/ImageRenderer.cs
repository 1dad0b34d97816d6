/*
 * Renders drawing output off screen into a WIC bitmap and encodes it as an image written to a
 * stream or file. A pairing of WIC and Direct2D pixel formats is chosen once by probing
 * candidates. BeginInit then creates the bitmap and render target at the image size, RenderTo
 * draws through a caller-supplied callback and encodes the bitmap, and EndInit releases both.
 * Calls must run in that order, because RenderTo uses the render target and bitmap that BeginInit
 * created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Quaneren.Core.IO;
using SharpDX;
using SharpDX.Direct2D1;
using SharpDX.WIC;
using AlphaMode = SharpDX.Direct2D1.AlphaMode;
using Bitmap = SharpDX.WIC.Bitmap;
using PixelFormat = SharpDX.WIC.PixelFormat;

namespace Quaneren.Presentation.Core.Rendering
{
    public class ImageRenderer
    {
        /// <summary>
        /// Both the probe and the output render targets use 96 DPI, so one pixel equals one
        /// device-independent unit.
        /// </summary>
        private const float Dpi = 96f;

        /// <summary>
        /// White with zero alpha, so pixels the callback leaves untouched stay transparent in
        /// formats that keep alpha.
        /// </summary>
        private readonly Color4 _clearColor = new Color4(Color3.White, 0f);

        private Bitmap _bitmap;
        private SolidColorBrush _defaultBrush;

        /// <summary>
        /// Candidates in order of preference; DeterminePixelTarget returns the first one the system
        /// accepts.
        /// </summary>
        public static readonly ReadOnlyCollection<ImageRendererPixelTarget> PixelTargets =
            new ReadOnlyCollection<ImageRendererPixelTarget>(GetPixelTargets().ToList());

        private static ImageRendererPixelTarget _pixelTarget;

        public WicRenderTarget RenderTarget { get; private set; }

        /// <summary>
        /// Each entry pairs a WIC bitmap format with a Direct2D render format and an alpha mode:
        /// the premultiplied BGRA options come first, then RGBA, and a BGR format without alpha
        /// comes last.
        /// </summary>
        private static IEnumerable<ImageRendererPixelTarget> GetPixelTargets()
        {
            yield return new ImageRendererPixelTarget(PixelFormat.Format32bppPBGRA, SharpDX.DXGI.Format.B8G8R8A8_UNorm, AlphaMode.Premultiplied);
            yield return new ImageRendererPixelTarget(PixelFormat.Format32bppPBGRA, SharpDX.DXGI.Format.Unknown, AlphaMode.Unknown);
            yield return new ImageRendererPixelTarget(PixelFormat.Format32bppPBGRA, SharpDX.DXGI.Format.B8G8R8A8_UNorm_SRgb, AlphaMode.Premultiplied);

            yield return new ImageRendererPixelTarget(PixelFormat.Format32bppPRGBA, SharpDX.DXGI.Format.R8G8B8A8_UNorm, AlphaMode.Premultiplied);
            yield return new ImageRendererPixelTarget(PixelFormat.Format32bppPRGBA, SharpDX.DXGI.Format.Unknown, AlphaMode.Unknown);
            yield return new ImageRendererPixelTarget(PixelFormat.Format32bppPRGBA, SharpDX.DXGI.Format.R8G8B8A8_UNorm_SRgb, AlphaMode.Premultiplied);

            yield return new ImageRendererPixelTarget(PixelFormat.Format32bppBGR, SharpDX.DXGI.Format.B8G8R8A8_UNorm, AlphaMode.Unknown);
        }

        /// <summary>
        /// Builds a 32×32 test bitmap and render target for each candidate. The first pairing whose
        /// construction does not throw is returned; failures are swallowed and the next candidate
        /// is tried, and null means none worked. The test bitmap is disposed in finally either way.
        /// </summary>
        public static ImageRendererPixelTarget DeterminePixelTarget()
        {
            Bitmap testBitmap = null;

            foreach (var pixelTarget in PixelTargets)
            {
                try
                {
                    testBitmap = new Bitmap(ResourceManager.ImagingFactory, 32, 32, pixelTarget.BitmapPixelFormat, BitmapCreateCacheOption.CacheOnLoad);
                    var renderingProps = new RenderTargetProperties(RenderTargetType.Default, new SharpDX.Direct2D1.PixelFormat(pixelTarget.RenderPixelFormat, pixelTarget.AlphaMode), Dpi, Dpi, RenderTargetUsage.None, FeatureLevel.Level_DEFAULT);
                    var renderTarget = new WicRenderTarget(ResourceManager.Direct2DFactory, testBitmap, renderingProps);

                    return pixelTarget;
                }
                catch (Exception)
                {
                    // do nothing
                }
                finally
                {
                    testBitmap?.Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// Probed lazily on first use and then cached; a null result is not cached, so later
        /// accesses probe again.
        /// </summary>
        public static ImageRendererPixelTarget PixelTarget => _pixelTarget ?? (_pixelTarget = DeterminePixelTarget());

        /// <summary>
        /// Sizes the bitmap to width × height pixels in the cached pixel format; it dereferences
        /// PixelTarget, so a supported pixel target must exist.
        /// </summary>
        public void BeginInit(int width, int height, float dpi)
        {
            _bitmap = new Bitmap(ResourceManager.ImagingFactory, width, height, PixelTarget.BitmapPixelFormat, BitmapCreateCacheOption.CacheOnLoad);
            var renderingProps = new RenderTargetProperties(RenderTargetType.Default, new SharpDX.Direct2D1.PixelFormat(PixelTarget.RenderPixelFormat, PixelTarget.AlphaMode), Dpi, Dpi, RenderTargetUsage.None, FeatureLevel.Level_DEFAULT);
            RenderTarget = new WicRenderTarget(ResourceManager.Direct2DFactory, _bitmap, renderingProps);
            _defaultBrush = new SolidColorBrush(RenderTarget, Color4.Black);
        }

        /// <summary>
        /// Disposes in the reverse of creation order and nulls each field, so it can be called
        /// repeatedly or without a preceding BeginInit.
        /// </summary>
        public void EndInit()
        {
            _defaultBrush?.Dispose();
            _defaultBrush = null;
            RenderTarget?.Dispose();
            RenderTarget = null;
            _bitmap?.Dispose();
            _bitmap = null;
        }

        /// <summary>
        /// Maps the format enum to its WIC container GUID; any unlisted value throws
        /// NotSupportedException, which RenderTo's catch swallows after drawing has already run.
        /// </summary>
        private static Guid ToContainerGuid(ImageRendererFormat format)
        {
            switch (format)
            {
                case ImageRendererFormat.Bmp:
                    return ContainerFormatGuids.Bmp;
                case ImageRendererFormat.Ico:
                    return ContainerFormatGuids.Ico;
                case ImageRendererFormat.Gif:
                    return ContainerFormatGuids.Gif;
                case ImageRendererFormat.Jpeg:
                    return ContainerFormatGuids.Jpeg;
                case ImageRendererFormat.Png:
                    return ContainerFormatGuids.Png;
                case ImageRendererFormat.Tiff:
                    return ContainerFormatGuids.Tiff;
                case ImageRendererFormat.Wmp:
                    return ContainerFormatGuids.Wmp;
            }

            throw new NotSupportedException();
        }

        private void RenderTo(Stream stream, ImageRendererFormat format, RenderDescriptionsMethod renderMethod)
        {
            // Without a usable pixel target nothing is drawn or written.
            if (PixelTarget == null)
                return;

            // Any exception from the callback, the format mapping or the encoder is swallowed, so
            // callers get no error and the stream may be left empty or partly written.
            try
            {
                // Drawing must end before encoding, since EndDraw flushes the drawing into
                // _bitmap, which WriteSource then copies.
                RenderTarget.BeginDraw();
                RenderTarget.Clear(_clearColor);
                renderMethod(RenderTarget);
                RenderTarget.EndDraw();
                var wicStream = new WICStream(ResourceManager.ImagingFactory, stream);
                var bitmapEncoder = new BitmapEncoder(ResourceManager.ImagingFactory, ToContainerGuid(format));
                bitmapEncoder.Initialize(wicStream);
                var frameEncode = new BitmapFrameEncode(bitmapEncoder);
                frameEncode.Initialize();
                frameEncode.SetSize(RenderTarget.PixelSize.Width, RenderTarget.PixelSize.Height);
                var pixelFormatGuid = PixelTarget.BitmapPixelFormat;
                // Passed by ref because WIC may replace the requested format with the closest one
                // the encoder supports.
                frameEncode.SetPixelFormat(ref pixelFormatGuid);
                frameEncode.WriteSource(_bitmap);
                // The frame must be committed before the encoder, which finalizes the container
                // written to the stream.
                frameEncode.Commit();
                bitmapEncoder.Commit();
                frameEncode.Dispose();
                bitmapEncoder.Dispose();
                wicStream.Dispose();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void RenderTo(string path, ImageRendererFormat format, RenderDescriptionsMethod renderMethod)
        {
            // Creates or overwrites the file with no sharing, renders only when the open reports
            // Success, and disposes the result afterwards.
            using (var oResult = FileUtilities.CallabexOpenStream(
                       path,
                       FileMode.Create, FileAccess.Write, FileShare.None, 3, 100, false))
            {
                if (oResult.Success)
                    RenderTo(oResult.Stream, format, renderMethod);
            }
        }

        public void RenderTo(object destination, ImageRendererFormat format, RenderDescriptionsMethod renderMethod)
        {
            // Dispatches on the runtime type; a destination that is neither a Stream nor a string,
            // including null, is ignored.
            switch (destination)
            {
                case Stream stream:
                    RenderTo(stream, format, renderMethod);
                    break;

                case string path:
                    RenderTo(path, format, renderMethod);
                    break;
            }
        }
    }
}
