using System;
using System.Reflection;
using System.Runtime.Serialization;
using Quaneren.Core.Geometry;
using System.IO;
using Quaneren.Core.Properties;
using System.IO.Compression;
using Quaneren.Core.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.Imaging
{
    /// <summary>
    /// Represents both an onscreen image background and a serialized object
    /// </summary>
    [Serializable]
    [Obfuscation(Exclude = true)]
    [DataContract(Name = "BackgroundPhoto", Namespace = "http://quaneren.example/xml")]
    public class BackgroundPhoto
    {
        /// <summary>
        /// Prefix for image entries in a project archive; each entry name is this prefix followed
        /// by the Guid.
        /// </summary>
        public const string ArchiveEntryImagePath = "images/";

        /// <summary>
        /// Sets whether the image is visible or not.
        /// </summary>
        [DataMember(Name = "IsVisible")]
        private readonly bool _isVisible;

        /// <summary>
        /// Sets the image opacity, goes from 0 to 1.
        /// </summary>
        [DataMember(Name = "ImageOpacity")]
        private readonly double _imageOpacity;

        /// <summary>
        /// The image rotation in radians.
        /// </summary>
        [DataMember(Name = "ImageRotation")]
        private readonly double _imageRotation;

        /// <summary>
        /// Sets the scale distance applied to the image.
        /// </summary>
        [DataMember(Name = "ScaleDistance")]
        private readonly double _scaleDistance;

        /// <summary>
        /// Sets the scale factor applied to the image.
        /// </summary>
        [DataMember(Name = "ScaleFactor")]
        private readonly double _scaleFactor;

        /// <summary>
        /// Optional on the wire so that older archives without these members still deserialize. No
        /// constructor sets these fields, and With does not copy them.
        /// </summary>
        [DataMember(Name = "PatternBackgroundGuid", IsRequired = false)]
        private readonly Guid _patternBackgroundId;
       
        [DataMember(Name = "IsSharingId", IsRequired = false)]
        private readonly bool _isSharingId;

        /// <summary>
        /// Sets the location of the image.
        /// </summary>
        [DataMember(Name = "Location")]
        private readonly Point2d _location;

        /// <summary>
        /// Gets the original file name from which the photo was loaded.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Gets the project file name if the photo is stored in a project zip file.
        /// </summary>
        public string ProjectFilePath { get; private set; }

        /// <summary>
        /// Clears FileName, so afterwards the image can only be read from the archive, which
        /// requires a non-empty Guid (see HasImagePath).
        /// </summary>
        public void AttachPhotoToProject(string projectFilePath)
        {
            ProjectFilePath = projectFilePath;
            FileName = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundPhoto"/> class.
        /// </summary>
        /// <param name="fileName">The background file name.</param>
        /// <param name="scaleDistance">Sets the scale distance applied to the image.</param>
        /// <param name="scaleFactor">Sets the scale factor applied to the image.</param>
        public BackgroundPhoto(string fileName, bool isVisible = true, double scaleFactor = 1.0, double scaleDistance = 1.0, 
            Point2d location = default(Point2d), double imageRotation = 0, string projectFilePath = null)
        {
            // Paths are never null after construction; empty means absent.
            FileName = fileName ?? string.Empty;
            ProjectFilePath = projectFilePath ?? string.Empty;
            _isVisible = isVisible;
            _scaleFactor = scaleFactor;
            _scaleDistance = scaleDistance;
            _location = location;
            // A rotation outside 0 to 2π is reset to 0, not wrapped. For example, 7 becomes 0 and
            // -0.1 becomes 0.
            _imageRotation = imageRotation > 2 * Math.PI || imageRotation < 0 ? 0 : imageRotation;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundPhoto"/> class.
        /// </summary>
        public BackgroundPhoto() :
            this(null, location: Point2d.Zero)
        {
        }

        /// <summary>
        /// Creates a copy of the current instance with the same values as the current instance, except that
        /// the properties of the copy are set to the values of the optional parameters.
        /// </summary>
        /// <param name="fileName">The original file name.</param>
        /// <param name="isVisible">A boolean indicating whether the image is visible.</param>
        /// <param name="scaleFactor">The new scale factor.</param>
        /// <param name="scaleDistance">The new scale distance.</param>
        /// <param name="location">The new location.</param>
        /// <param name="imageRotation">The new rotation angle, in radians.</param>
        /// <returns>The copy of the current instance.</returns>
        public BackgroundPhoto With(string fileName = null, bool? isVisible = null,
            double? scaleFactor = null, double? scaleDistance = null, Point2d? location = null, double? imageRotation = null, string projectFilePath = null)
        {
            // A null argument keeps the current value, so With cannot set a path back to empty
            // through null; only an empty string does that.
            return new BackgroundPhoto(fileName ?? FileName, isVisible ?? _isVisible, scaleFactor ?? _scaleFactor,
                scaleDistance ?? _scaleDistance, location ?? _location, imageRotation ?? _imageRotation,
                projectFilePath ?? ProjectFilePath);
        }

        /// <summary>
        /// Called when the object is read in and deserialized.
        /// </summary>
        /// <param name="context">The serialization context.</param>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // The serializer does not run the constructor, so these paths may arrive null; they
            // are reset to the empty-string convention here.
            if (FileName == null)
            {
                FileName = string.Empty;
            }

            if (ProjectFilePath == null)
            {
                ProjectFilePath = string.Empty;
            }
        }

        /// <summary>
        /// Gets whether the image is visible or not.
        /// </summary>
        public bool IsVisible => _isVisible;

        /// <summary>
        /// Gets the image rotation in radians.
        /// </summary>
        public double ImageRotation => _imageRotation;

        /// <summary>
        /// Gets the scale distance applied to the image.
        /// </summary>
        public double ScaleDistance => _scaleDistance;

        /// <summary>
        /// Gets the scale factor applied to the image.
        /// </summary>
        public double ScaleFactor => _scaleFactor;

        /// <summary>
        /// Gets the location applied to the image.
        /// </summary>
        public Point2d Location => _location;

        private static string CreateArchiveEntryName(Guid id) => ArchiveEntryImagePath + id;

        /// <summary>
        /// Opens the original image file, or returns null if it cannot be opened.
        /// </summary>
        /// <returns></returns>
        public Stream GetImageFileStream()
        {
            try
            {
                if (string.IsNullOrEmpty(FileName) || !File.Exists(FileName)) { return null; }
                // The returned stream belongs to the caller. The OpenStreamResult wrapper is not
                // disposed here.
                return FileUtilities.CallabexOpenStream(FileName, FileMode.Open, FileAccess.Read,
                    FileShare.Read, 3, 100, true).Stream;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the image stored in the project archive, or returns null if it cannot be read.
        /// </summary>
        /// <returns></returns>
        public Stream GetArchiveImageStream(Guid patternBackgroundId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(ProjectFilePath) || !File.Exists(ProjectFilePath)) { return null; }

                using (FileUtilities.OpenStreamResult streamResult = FileUtilities.CallabexOpenStream(ProjectFilePath, FileMode.Open, FileAccess.Read, FileShare.Read, 3, 100, true))
                {
                    using (ZipArchive archive = new ZipArchive(streamResult.Stream, ZipArchiveMode.Read))
                    {
                        // The entry is copied into memory so that the returned stream stays usable
                        // after the archive and file are closed. A missing entry returns null.
                        return archive.GetEntry(CreateArchiveEntryName(patternBackgroundId))?.Open().ToMemoryStream();
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Determines if this background has a path that can be used to read the image
        /// </summary>
        /// <returns></returns>
        public bool HasImagePath(Guid patternBackgroundId)
        {
            // A project path alone is not enough; an archived image also needs a non-empty id.
            return !string.IsNullOrEmpty(FileName) ||
                   (!string.IsNullOrEmpty(ProjectFilePath) && patternBackgroundId != Guid.Empty);
        }

        /// <summary>
        /// Adds an entry to the archive with the provided background's image.
        /// </summary>
        public static void CreateArchiveEntryWithId(ZipArchive archive, Guid id, string imageFilename)
        {
            string entry = CreateArchiveEntryName(id);
            // Stored without compression. A duplicate id adds a second entry with the same name
            // rather than replacing the first.
            archive.CreateEntryFromFile(imageFilename, entry, CompressionLevel.NoCompression);
        }

        /// <summary>
        /// Attempts to copy the image of the background to the new archive as an entry.
        /// </summary>
        public static bool CreateArchiveEntryWithIdFromArchivedImage(ZipArchive newArchive, ZipArchive oldArchive, Guid id, string imageFilename)
        {
            string entryName = CreateArchiveEntryName(id);

            ZipArchiveEntry entry = oldArchive.GetEntry(entryName);

            Stream source = null;
            if (entry != null)
            {
                // The image already in the old archive takes precedence over the file on disk.
                source = entry.Open();
            }
            else if (!string.IsNullOrEmpty(imageFilename) && File.Exists(imageFilename))
            {
                // The disk file is opened read-only and shared for reading, like the image stream
                // above; an open failure throws instead of returning false.
                source = FileUtilities.CallabexOpenStream(imageFilename, FileMode.Open,
                    FileAccess.Read, FileShare.Read, 3, 100, false).Stream;
            }

            if (source == null) { return false; }

            using (source)
            using (Stream destination = newArchive.CreateEntry(entryName, CompressionLevel.NoCompression).Open())
                source.CopyTo(destination);
            return true;
        }
        
        public override string ToString()
        {
            return $"Image Filename: {FileName},\n" +
                   $"Project Filename: {ProjectFilePath},\n" +
                   $"Visible: {_isVisible},\n" +
                   $"Scale Factor: {_scaleFactor},\n" +
                   $"Scale Distance: {_scaleDistance},\n" +
                   $"Location: {_location},\n" +
                   $"Rotation: {_imageRotation}";
        }

    }
}
