/*
 * Creates Direct2D solid colour brushes on a given render target from WPF colours or WPF solid
 * brushes. For a brush only its Color is read, and the caller owns the new Direct2D brush.
 */
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering.Extensions
{
    public static class BrushExtensions
    {
        public static SolidColorBrush ToSolidColorBrush(this System.Windows.Media.Color color, RenderTarget renderTarget)
        {
            return new SolidColorBrush(renderTarget, color.ToColor4());
        }

        public static Brush ToSolidColorBrush(this System.Windows.Media.SolidColorBrush brush, RenderTarget renderTarget)
        {
            return brush.Color.ToSolidColorBrush(renderTarget);
        }
    }
}
