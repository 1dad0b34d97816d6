/*
 * Renderer choices; the Description texts RenderToBitmap and RenderToSurface differ from the
 * member names Bitmap and Surface.
 */
using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Presentation.Core.Rendering
{
    [Obfuscation(Exclude = true)]
    public enum RendererOption
    {
        [Description("RenderToBitmap")]
        Bitmap,

        [Description("RenderToSurface")]
        Surface
    }
}
