using System.IO;
using System.Linq;
using Quaneren.Core.IO;

namespace Quaneren.Core.Debugging
{
    public static class ProjectorDebugTools
    {
        /// <summary>
        /// The image archive screenshot folder when the program is running in test / non-record mode.
        /// </summary>
        public const string ProjectionImageArchiveFolder = "NestImageArchive";

        /// <summary>
        /// The image archive screenshot folder with each step in the flow (one per projection loop execution).
        /// </summary>
        public const string ProjectionImageSplitsArchiveFolder = "ProjectorImageArchive";

        /// <summary>
        /// The image archive screenshot folder when the program is running in test / non-record mode.
        /// </summary>
        private const string OldProjectionImageArchiveFolder = "archive";

        /// <summary>
        /// The result is cached after the first call, so later calls ignore their imagePath
        /// argument and later file changes.
        /// </summary>
        private static bool? _canArchiveImages;

        public static bool CanArchiveImages(string imagePath)
        {
            if (!_canArchiveImages.HasValue)
            {
                // Image archiving is enabled by any file named ArchiveEveryImage with any
                // extension in the image's directory.
                _canArchiveImages = Directory.EnumerateFiles(FileUtilities.GetDirectoryName(imagePath), "ArchiveEveryImage.*")
                    .Any();
            }

            return _canArchiveImages.Value;
        }

        public static void CleanupArchiveFolders(string folderPath)
        {
            // Each folder is deleted recursively if it exists; any failure, such as a locked file,
            // ends the cleanup silently and skips the remaining folders.
            try
            {
                var everyStepRecordFolderPath = Path.Combine(folderPath, ProjectionImageArchiveFolder);
                if (Directory.Exists(everyStepRecordFolderPath))
                {
                    Directory.Delete(everyStepRecordFolderPath, true);
                }

                var splitsRecordFolderPath = Path.Combine(folderPath, ProjectionImageSplitsArchiveFolder);
                if (Directory.Exists(splitsRecordFolderPath))
                {
                    Directory.Delete(splitsRecordFolderPath, true);
                }

                var oldArchiveFolderPath = Path.Combine(folderPath, OldProjectionImageArchiveFolder);
                if (Directory.Exists(oldArchiveFolderPath))
                {
                    Directory.Delete(oldArchiveFolderPath, true);
                }
            }
            catch
            {
                // DO NOTHING
            }
        }
    }
}
