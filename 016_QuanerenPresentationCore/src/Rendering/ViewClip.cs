/*
 * Immutable value holding four float edge positions; it performs no validation or ordering of
 * them.
 */
using System.Windows;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering
{
    public struct ViewClip
    {
        public ViewClip(float left, float right, float top, float bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public float Left { get; }
        public float Right { get; }
        public float Top { get; }
        public float Bottom { get; }
    }
}
