/*
 * Holds an image source together with a width and a height, checked once in the constructor and
 * then exposed read-only, so an instance cannot change after it is built.
 */
using Quaneren.Core;
using System;
using System.Windows.Media;

namespace Quaneren.Presentation.Core.Controls
{
    public class UniformNestImageCache
    {
        private readonly ImageSource _imageSource;
        private readonly int _width;
        private readonly int _height;
        /// <summary>
        /// Rejects a null image and any width or height below 1, so every instance has an image and
        /// positive dimensions.
        /// </summary>
        public UniformNestImageCache(ImageSource imageSource, int width, int height)
        {
            if (imageSource == null)
                throw new ArgumentNullException("imageSource");
            if (width < 1)
                throw new ArgumentOutOfRangeException("width");
            if (height < 1)
                throw new ArgumentOutOfRangeException("height");
            _imageSource = imageSource;
            _width = width;
            _height = height;
        }

        public ImageSource ImageSource
        {
            get
            {
                return _imageSource;
            }
        }

        public int Width
        {
            get
            {
                return _width;
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
        }
    }
}
