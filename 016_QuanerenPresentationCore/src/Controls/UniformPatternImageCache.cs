/*
 * Holds an image source with a width and a height as get-only properties, validated in the
 * constructor. Dimensions below 1 are checked before the null image, so a call with both faults
 * reports the width or height.
 */
using Quaneren.Core;
using System;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformPatternImageCache
    {
        public UniformPatternImageCache(ImageSource imageSource, int width, int height)
        {
            if (width < 1)
                throw new ArgumentOutOfRangeException("width");
            if (height < 1)
                throw new ArgumentOutOfRangeException("height");

            ImageSource = imageSource ?? throw new ArgumentNullException("imageSource");
            Width = width;
            Height = height;
        }

        public ImageSource ImageSource { get; }

        public int Width { get; }

        public int Height { get; }
    }
}
