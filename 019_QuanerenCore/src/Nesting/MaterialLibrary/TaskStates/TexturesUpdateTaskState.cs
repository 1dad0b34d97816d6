/*
 * Adds old and new material ids, the source of a full image and a thumbnail to the save task's
 * archive path and compression level.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Media.Imaging;

namespace Quaneren.Core.Nesting.MaterialLibrary.TaskStates
{
    internal class TexturesUpdateTaskState : SaveTaskState
    {
        private readonly string _oldMaterialId;
        private readonly string _newMaterialId;
        private readonly Uri _imageUriSource;
        private readonly Stream _imageStreamSource;
        private readonly BitmapImage _thumbnailImage;


        public TexturesUpdateTaskState(string archivePath, CompressionLevel compressionLevel, string oldMaterialId, string newMaterialId, BitmapImage image, BitmapImage thumbnailImage) : base(archivePath, compressionLevel)
        {
            _oldMaterialId = oldMaterialId;
            _newMaterialId = newMaterialId;

            // Only the image's UriSource and StreamSource are kept, not the BitmapImage itself. A
            // null image leaves both null, so HasImage is false.
            if (image != null)
            {
                _imageUriSource = image.UriSource;
                // The stream is held by reference, so its position and lifetime stay tied to the
                // caller's stream.
                _imageStreamSource = image.StreamSource;
            }

            // The thumbnail is stored as given and may be null even when HasImage is true.
            _thumbnailImage = thumbnailImage;
        }


        public string OldMaterialId
        {
            get { return _oldMaterialId; }
        }

        public string NewMaterialId
        {
            get { return _newMaterialId; }
        }

        public Uri ImageUriSource
        {
            get { return _imageUriSource; }
        }

        public Stream ImageStreamSource
        {
            get { return _imageStreamSource; }
        }

        public bool HasImage
        {
            // True if either source was set. For example, an image loaded only from a file URI has
            // a null stream but still counts.
            get { return _imageUriSource != null || _imageStreamSource != null; }
        }

        public BitmapImage ThumbnailImage
        {
            get { return _thumbnailImage; }
        }
    }
}
