namespace Quaneren.Presentation.Core.ThemeEditor.Icons
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Media;

    using Quaneren.Core;
    using Quaneren.Presentation.Core.MarkupExtensions;
    using IContextWithBindImage = Quaneren.Core.IContextWithBindImage;

    /// <summary>
    /// Represents an item in a list containing an image that is part of the application and the
    /// associated named to be used in xaml.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class IconNameItem : ObservableObject, IContextWithBindImage
    {
        /// <summary>
        /// Defines the name of the image available for use in <see cref="BindImageExtension"/>.
        /// </summary>
        private readonly string _imageName;

        /// <summary>
        /// Defines the width in pixels of the image.
        /// </summary>
        private readonly int _imageWidth;

        /// <summary>
        /// Defines the height in pixels of the image.
        /// </summary>
        private readonly int _imageHeight;

        /// <summary>
        /// Defines the collection of the images that are cached by <see cref="BindImageExtension"/>.
        /// </summary>
        private readonly List<BindImageCache> _caches;

        /// <summary>
        /// Initializes a new instance of the <see cref="IconNameItem"/> class.
        /// </summary>
        /// <param name="name"> The name.</param>
        /// <exception cref="ArgumentNullException"> Throws <see cref="ArgumentNullException"/> when name is null.</exception>
        /// <exception cref="InvalidOperationException">Throws <see cref="InvalidOperationException"/> when name does not exist in the dictionary of image caches.</exception>
        public IconNameItem(string name)
        {
            // The name is checked before the cache lookup, because a null key would make the
            // dictionary lookup throw.
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Only names already registered by BindImageCacher are accepted, so the Caches
            // property is never null after construction.
            if (!BindImageCacher.CacheDictionary.ContainsKey(name))
            {
                throw new InvalidOperationException("Image name does not exist in cache.");
            }

            _imageName = name;
            _caches = BindImageCacher.CacheDictionary[name];

            // The size is computed once here; the properties keep that value even if the cache
            // list changes later.
            this.GetAvailableSize(out _imageWidth, out _imageHeight);
        }

        /// <summary>
        /// Inspects the collection of <see cref="BindImageCache"/>'s for available sizes, and returns the largest ones to the caller.
        /// </summary>
        /// <param name="width"> The width.</param>
        /// <param name="height">The height.</param>
        private void GetAvailableSize(out int width, out int height)
        {
            // A 32 by 32 fallback is used when no cache entry has a loaded image, including when
            // the list is empty.
            width = 32;
            height = 32;

            // Caches are tried from widest to narrowest, skipping any without an ImageSource. For
            // example, widths 48 (no image), 32 and 16 give 32.
            var cache = this._caches.OrderByDescending(c => c.Width).FirstOrDefault(c => c.ImageSource != null);

            if (cache == null)
            {
                return;
            }

            // Width and height come from the same cache entry, so an entry that is not square
            // keeps its own proportions.
            width = cache.Width;
            height = cache.Height;
        }

        /// <summary>
        /// Gets the name of the image available to <see cref="BindImageExtension"/>.
        /// </summary>
        /// <value><see cref="string"/>.</value>
        public string ImageName => this._imageName;

        /// <summary>
        /// Gets the width for the image available from <see cref="BindImageExtension"/>.
        /// </summary>
        /// <value><see cref="int"/>.</value>
        public int ImageWidth => this._imageWidth;

        /// <summary>
        /// Gets the height for the image available from <see cref="BindImageExtension"/>.
        /// </summary>
        /// <value><see cref="int"/>.</value>
        public int ImageHeight => this._imageHeight;

        /// <summary>
        /// Gets the collection of image caches available for <see cref="IconNameItem"/>.
        /// </summary>
        /// <value><see cref="List{T}"/> of <see cref="BindImageCache"/>.</value>
        public List<BindImageCache> Caches => this._caches;
    }
}
