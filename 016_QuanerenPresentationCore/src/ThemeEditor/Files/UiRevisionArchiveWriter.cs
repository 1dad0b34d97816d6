namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Windows;

    using Quaneren.Presentation.Core.ThemeEditor.Revisions;

    /// <summary>The ui revision archive writer.</summary>
    public static class UiRevisionArchiveWriter
    {
        /// <summary>The create revisions entry.</summary>
        /// <param name="archive">The archive.</param>
        /// <param name="project">The project.</param>
        private static void CreateRevisionsEntry(ZipArchive archive, UiRevisionProject project)
        {
            // Create the entry that stores all the Ui Changes.
            var entry = archive.CreateEntry(UiRevisionArchiveConstants.RevisionsArchiveEntryName, CompressionLevel.NoCompression);

            // The stream is closed before any other entry is created, since a zip archive in
            // create mode allows only one open entry stream at a time.
            using (var stream = entry.Open())
            {
                UiRevisionProjectXmlWriter.Write(stream, project);
            }
        }

        /// <summary>The get icon entry name.</summary>
        /// <param name="revision">The revision.</param>
        /// <returns>The <see cref="string"/>.</returns>
        private static string GetIconEntryName(IconRevision revision)
        {
            // Create a folder structure and name the icon by its size.
            var iconSize = $"{revision.Width}";

            // Only the extension of the source file is kept; the stored name is replaced by the
            // size.
            var info = new FileInfo(revision.NewIconFileName);
            // Backslashes separate the segments here and the reader splits on them. Only Width is
            // stored, and the reader uses it for both dimensions.
            var fileName = $@"{revision.ThemeName}\{revision.Name}\{iconSize}{info.Extension}";

            // An example result is Icons\Dark\Save\32.png.
            return $@"{UiRevisionArchiveConstants.IconsArchiveEntryName}\{fileName}";
        }

        /// <summary>The write.</summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="project">The project.</param>
        public static void Write(string fileName, UiRevisionProject project)
        {
            try
            {
                // Create mode opens the file as a new file, so an existing file at that path makes
                // this throw, which leads to the error box.
                using (var archive = ZipFile.Open(fileName, ZipArchiveMode.Create))
                {
                    // The revisions XML is written first, so the archive holds it before any icon
                    // file.
                    CreateRevisionsEntry(archive, project);

                    foreach (var revision in project.IconRevisions)
                    {
                        // Get the icon entry name.
                        var name = GetIconEntryName(revision);

                        // Add the actual icon file.
                        archive.CreateEntryFromFile(revision.NewIconFileName, name, CompressionLevel.NoCompression);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are shown to the user and not rethrown, so callers cannot tell whether
                // the write succeeded.
                UniformMessageBox.ShowError($"Error while writing archive file:\n{e.Message}");
            }
        }
    }
}
