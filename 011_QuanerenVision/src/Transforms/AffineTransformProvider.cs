using System.IO;
using System.IO.Compression;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core.Data;
using Quaneren.Vision;

namespace Quaneren.Vision.Transforms
{
    /// <summary>
    /// Base class to provide affine transforms which handles custom resultant transforms.
    /// </summary>
    public abstract class AffineTransformProvider : ITransformSource
    {
        /// <summary>
        /// Null unless the project archive holds a transform entry that could be read.
        /// </summary>
        protected readonly ITransform2d FileTransform;
        private readonly ITransform2d _defaultTransform;

        /// <summary>
        /// Create an instance of an AffineTransformProvider.
        /// </summary>
        /// <param name="projectFileName">The name of the project file.</param>
        /// <param name="defaultTransform">The default transform to supply in case there is not a
        /// custom one specified in the projectFileName.</param>
        protected AffineTransformProvider(string projectFileName, ITransform2d defaultTransform)
        {
            _defaultTransform = defaultTransform;
            try
            {
                // Only project archives are opened; any other file leaves FileTransform null and
                // uses the default transform.
                if (!FileUtilities.IsProjectArchive(projectFileName)) 
                    return;
                using (var result = FileUtilities.CallabexOpenStream(projectFileName, FileMode.Open, FileAccess.Read, FileShare.None, 5, 100))
                using (var archive = new ZipArchive(result.Stream))
                {
                    var transformEntry = archive.GetEntry(VisionSystemConstants.SystemTransformFileName);
                    if (transformEntry == null)
                        return;
                    // The entry is copied out of the archive to a temporary file, which is read
                    // and then removed.
                    var tempFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + Path.GetExtension(transformEntry.Name));
                    try
                    {
                        using (var entryStream = transformEntry.Open())
                        using (var tempStream = File.Create(tempFileName))
                            entryStream.CopyTo(tempStream);
                        var transform = Transform2d.ReadFromFile(tempFileName);
                        if (transform == null)
                            return;
                        FileTransform = transform;
                    }
                    finally
                    {
                        File.Delete(tempFileName);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }

        protected AffineTransformProvider(AffineTransformProvider provider, ITransform2d defaultTransform)
        {
            // The stored project transform is copied from the other provider, while this class
            // supplies its own default.
            FileTransform = provider.FileTransform;
            _defaultTransform = defaultTransform;
        }

        public virtual TransformContainer GetTransform()
        {
            // Returned when no custom transform applies, and marked Default so callers can tell it
            // from a transformed result.
            return new TransformContainer(_defaultTransform, TransformResultType.Default);
        }
    }
}
