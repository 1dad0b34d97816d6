namespace Quaneren.Presentation.Core.ThemeEditor.Files
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Windows;

    using Quaneren.Core;
    using Quaneren.Presentation.Core.ThemeEditor.Revisions;

    /// <summary>The ui revision archive reader.</summary>
    public static class UiRevisionArchiveReader
    {
        /// <summary>The get size.</summary>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="int"/>.</returns>
        /// <exception cref="InvalidDataException"> "Failed parsing size."</exception>
        private static int GetSize(string name)
        {
            // The last dot separates the extension, so "16.png" yields "16".
            var index = name.LastIndexOf(".", StringComparison.Ordinal);

            if (index == -1)
            {
                // A name with no dot has no extension to strip and is rejected.
                throw new InvalidDataException("Unable to parse size from name.");
            }

            int size;

            // The part before the extension must be a whole integer. "16.x.png" leaves "16.x",
            // which fails here.
            if (!int.TryParse(name.Substring(0, index), out size))
            {
                throw new InvalidDataException("Failed parsing size.");
            }

            return size;
        }

        /// <summary>The read.</summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="themes">The themes.</param>
        /// <param name="containerTypes">The container types.</param>
        /// <returns>The <see cref="UiRevisionProject"/>.</returns>
        public static UiRevisionProject Read(string fileName, ObservableCollection<UniformTheme> themes, ReadOnlyCollection<Type> containerTypes)
        {
            var errors = new UiRevisionProjectErrorLogger();
            // The archive is disposed on every return path, including the early null return.
            using (var archive = ZipFile.Open(fileName, ZipArchiveMode.Read))
            {
                // Create the xml revisions entry and read it.
                var entry = archive.GetEntry(UiRevisionArchiveConstants.RevisionsArchiveEntryName);

                // Without the revisions entry nothing is loaded, and the caller receives null
                // instead of a project.
                if (entry == null)
                {
                    // No revisions entry was found in the package.
                    UniformMessageBox.ShowWarning($"Missing revisions archive entry. No theme changes will be applied.");

                    return null;
                }

                ResourceRevisionDictionary resourceRevisions;
                Presets presets;

                using (var stream = entry.Open())
                {
                    var reader = UiRevisionProjectXmlReader.Read(stream, themes, containerTypes, errors);

                    // Errors collected while parsing are reported but are not fatal; the partially
                    // read data is still used.
                    if (errors.Errors.Count > 0)
                    {
                        UniformMessageBox.ShowWarning($"There were {errors.Errors.Count} errors while loading:\n\n{errors.ErrorList}");
                    }

                    resourceRevisions = reader.ResourceRevisions;
                    presets = reader.Presets;
                }

                var iconRevisions = new IconRevisionCollection();

                // The match is an ordinal prefix test on the full name, so any entry whose path
                // begins with "Icons" is treated as an icon.
                foreach (var iconEntry in archive.Entries.Where(e => e.FullName.StartsWith(UiRevisionArchiveConstants.IconsArchiveEntryName)))
                {
                    // Directory structure in the archive:
                    // Icons\[Theme]\[IconName]\[IconSize].[Ext]
                    var splits = iconEntry.FullName.Split('\\');

                    using (var iconStream = iconEntry.Open())
                    {
                        // Get the name.
                        var name = splits[2];

                        // Strip the extension
                        var size = GetSize(splits[3]);

                        // Get the name of the theme.
                        var themeName = splits[1];
                        // The file name stored with the revision is left empty, and the old icon
                        // is null because only the new image is archived.
                        var bitmapResult = iconStream.LoadAsImage();

                        // Create a new icon revision from the data in the archive.
                        iconRevisions.Add(new IconRevision(name, size, size, themeName, null, bitmapResult.Image, ""));
                    }
                }

                // The project is built before the archive is disposed, so entry streams are not
                // used after disposal.
                return new UiRevisionProject(resourceRevisions, presets, iconRevisions);
            }
        }
    }
}
