/*
 * Combinable rendering flags, one bit each from 0x0001 to 0x0080, with None as zero. For example,
 * 0x0005 sets ExcludeInBitmapGeneration and RenderBeforeDrawingGridBitmap.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    [Flags]
    public enum RenderDescriptionFlags
    {
        None = 0,
        ExcludeInBitmapGeneration = 0x0001,
        NormalRenderInBitmapRendering = 0x0002,
        RenderBeforeDrawingGridBitmap = 0x0004,
        RenderBeforeBitmaps = 0x0008,
        RenderBeforeDrawingGridWhenPanning = 0x0010,
        UsedAsFillOutline = 0x0020,
        DisableCullingCheck = 0x0040,
        IgnoreTranslatingWhenPanning = 0x0080
    }
}
