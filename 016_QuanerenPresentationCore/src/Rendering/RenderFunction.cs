/*
 * Assembly-internal callback that draws onto a given Direct2D render target.
 */
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering
{
    internal delegate void RenderFunction(RenderTarget renderTarget);
}
