/*
 * Combinable element flags on separate bits, so Scaled with FlipY gives 5.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering.Elements
{
    [Flags]
    public enum BasicElementFlags
    {
        None = 0,
        Scaled = 1,
        TranslationVectorOnly = 2,
        FlipY = 4
    }
}
