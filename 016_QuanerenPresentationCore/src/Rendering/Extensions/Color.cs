/*
 * Packs the WPF colour's bytes as R, G, B, A with BitConverter in machine byte order. On
 * little-endian systems red lands in the low byte, which is where the packed Color4 constructor
 * reads it.
 */
using System;
using SharpDX;

namespace Quaneren.Presentation.Core.Rendering.Extensions
{
    public static class Color
    {
        public static Color4 ToColor4(this System.Windows.Media.Color color)
        {
            return new Color4(BitConverter.ToUInt32(new[] { color.R, color.G, color.B, color.A }, 0));
        }
    }
}
