/*
 * Public callback that draws onto a given Direct2D render target.
 */
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering
{
    public delegate void RenderDescriptionsMethod(RenderTarget renderTarget);
}
