using System;
using SharpDX.DXGI;
using AlphaMode = SharpDX.Direct2D1.AlphaMode;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// One candidate pairing of a WIC bitmap pixel format with the Direct2D render format and alpha
    /// mode drawn onto it (see <see cref="ImageRenderer.PixelTargets"/>).
    /// </summary>
    public class ImageRendererPixelTarget
    {
        public ImageRendererPixelTarget(Guid bitmapPixelFormat, Format renderPixelFormat, AlphaMode alphaMode)
        {
            BitmapPixelFormat = bitmapPixelFormat;
            RenderPixelFormat = renderPixelFormat;
            AlphaMode = alphaMode;
        }

        public Guid BitmapPixelFormat { get; }

        public Format RenderPixelFormat { get; }

        public AlphaMode AlphaMode { get; }
    }
}
