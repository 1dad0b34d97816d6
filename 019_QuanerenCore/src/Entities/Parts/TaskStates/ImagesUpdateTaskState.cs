/*
 * Carries the inputs for a task that replaces an image in an archive. It adds the old and new
 * unique ids, the full image's source and a thumbnail to the archive path and compression level
 * that SaveTaskState checks.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Media.Imaging;

namespace Quaneren.Core.Entities.Parts.TaskStates
{
    internal class ImagesUpdateTaskState : SaveTaskState
    {
        private readonly String _oldUniqueId;
        private readonly String _newUniqueId;
        private readonly Uri _imageUriSource;
        private readonly Stream _imageStreamSource;
        private readonly BitmapImage _thumbnailImage;

        public ImagesUpdateTaskState(String archivePath, CompressionLevel compressionLevel, String oldUniqueId, String newUniqueId, BitmapImage image, BitmapImage thumbnailImage) : base(archivePath, compressionLevel)
        {
            _oldUniqueId = oldUniqueId;
            _newUniqueId = newUniqueId;

            // Only the image's UriSource and StreamSource are kept, not the BitmapImage itself; a
            // null image leaves both null.
            if (image != null)
            {
                _imageUriSource = image.UriSource;
                _imageStreamSource = image.StreamSource;
            }

            _thumbnailImage = thumbnailImage;
        }

        public String OldUniqueId
        {
            get { return _oldUniqueId; }
        }

        public String NewUniqueId
        {
            get { return _newUniqueId; }
        }

        public Uri ImageUriSource
        {
            get { return _imageUriSource; }
        }

        public Stream ImageStreamSource
        {
            get { return _imageStreamSource; }
        }

        public Boolean HasImage
        {
            // True when either source was captured; false for a null image or for an image with
            // neither source set.
            get { return _imageUriSource != null || _imageStreamSource != null; }
        }

        public BitmapImage ThumbnailImage
        {
            get { return _thumbnailImage; }
        }
    }
}
