using System;
using SharpDX;
using SharpDX.Direct2D1;

namespace Quaneren.Presentation.Core.Rendering
{
    /// <summary>
    /// Black and white brushes that keep their colour whatever the theme, for print-friendly output
    /// such as labels; the sibling of <see cref="ScalableBrushes"/>.
    /// </summary>
    public class ConstantBrushes : IDisposable
    {
        public ConstantBrushes(RenderTarget renderTarget, Brush blackBrush)
        {
            BlackBrush = blackBrush ?? throw new ArgumentNullException(nameof(blackBrush));
            WhiteBrush = new SolidColorBrush(renderTarget, Color4.White);
        }

        public Brush BlackBrush { get; }

        public Brush WhiteBrush { get; }

        public void Dispose()
        {
            BlackBrush.Dispose();
            WhiteBrush.Dispose();
        }
    }
}
