/*
 * Saves a background photo as a zip with up to three entries and rebuilds a photo from such a zip.
 * The photo's data contract goes into one entry, and its image path and project path go into
 * separate entries, because those two properties carry no DataMember attribute. Reading
 * deserializes the settings first and then applies each stored path through With, so the other
 * values carry over. Every method swallows exceptions: writes fail silently and reads return null.
 */
using System.IO;
using System.IO.Compression;
using Quaneren.Core.IO;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Imaging
{
    public static class BackgroundPhotoFileUtility
    {
        private const string BackgroundPhotoEntryName = "Settings";
        private const string FilePathEntryName = "ImagePath";
        private const string ProjectFilePathEntryName = "ImageProjectPath"; 

        /// <summary>
        /// Creates or overwrites the file with no sharing and passes it to the stream overload; if
        /// the file cannot be opened, nothing is written and no error reaches the caller.
        /// </summary>
        public static void WriteBackgroundPhoto(string fileName, BackgroundPhoto background)
        {
            try
            {
                using (FileUtilities.OpenStreamResult streamResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Create,
                    FileAccess.ReadWrite, FileShare.None, 3, 100, true))
                {
                    WriteBackgroundPhoto(streamResult.Stream, background);
                }
            }
            catch
            {
                // Ignored.
            }
        }

        public static void WriteBackgroundPhoto(Stream stream, BackgroundPhoto background)
        {
            try
            {
                // Disposing the archive also disposes the stream that was passed in, so a caller's
                // stream is closed when this method returns.
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    using (Stream output = archive.CreateEntry(BackgroundPhotoEntryName).Open())
                    {
                        Operations.Write(background, output);
                    }

                    // An empty path gets no entry, so on reading that path stays as the settings
                    // entry produced it.
                    if (!string.IsNullOrEmpty(background.FileName))
                    {
                        using (Stream output = archive.CreateEntry(FilePathEntryName).Open())
                        {
                            Operations.Write(background.FileName, output);
                        }
                    }

                    if (!string.IsNullOrEmpty(background.ProjectFilePath))
                    {
                        using (Stream output = archive.CreateEntry(ProjectFilePathEntryName).Open())
                        {
                            Operations.Write(background.ProjectFilePath, output);
                        }
                    }
                }
            }
            catch
            {
                // Ignored.
            }
        }

        /// <summary>
        /// Returns null when the file does not exist, cannot be opened, or holds no readable photo.
        /// </summary>
        public static BackgroundPhoto ReadBackgroundPhoto(string fileName)
        {
            try
            {
                if (!File.Exists(fileName)) { return null; }

                using (FileUtilities.OpenStreamResult streamResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Open,
                    FileAccess.Read, FileShare.None, 3, 100, true))
                {
                    return ReadBackgroundPhoto(streamResult.Stream);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when no entry yields a photo or when any entry fails to read. For example,
        /// a zip with only a non-empty ImagePath entry yields a new photo with default settings and
        /// that file name.
        /// </summary>
        public static BackgroundPhoto ReadBackgroundPhoto(Stream stream)
        {
            try
            {
                BackgroundPhoto background = null;

                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = archive.GetEntry(BackgroundPhotoEntryName);
                    if (entry != null)
                    {
                        using (Stream input = entry.Open())
                        {
                            background = Operations.Read<BackgroundPhoto>(input);
                        }
                    }

                    entry = archive.GetEntry(FilePathEntryName);
                    if(entry != null)
                    {
                        using (Stream input = entry.Open())
                        {
                            string fileName = Operations.Read<string>(input);
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                // With keeps every other value, including the project path, so the
                                // order of these two path steps does not change the result.
                                background = (background != null)
                                    ? background.With(fileName)
                                    : new BackgroundPhoto(fileName);
                            }
                        }
                    }

                    entry = archive.GetEntry(ProjectFilePathEntryName);
                    if (entry != null)
                    {
                        using (Stream input = entry.Open())
                        {
                            string fileName = Operations.Read<string>(input);
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                // When there was neither a settings entry nor an image path, the
                                // result has an empty file name and only this project path.
                                background = (background != null)
                                    ? background.With(projectFilePath: fileName)
                                    : new BackgroundPhoto(null, projectFilePath: fileName);
                            }
                        }
                    }
                }
                return background;
            }
            catch
            {
                return null;
            }
        }
    }
}
