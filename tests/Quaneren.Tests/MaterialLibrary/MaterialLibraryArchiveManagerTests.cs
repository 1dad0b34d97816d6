/*
 * Tests MaterialLibraryArchiveManager against real temporary library files. A library holding only
 * groups is written with Library.Save, opened with Load, and changed both through Library and
 * through the open Archive. It is then saved, cleaned up and loaded again by a new manager to see
 * what reached the file. A texture and its thumbnail are copied in from a second zip that
 * SourceArchive builds in memory. Each test deletes its file in a finally block.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server;
using Xunit;

namespace Quaneren.Tests.MaterialLibrary
{
    public class MaterialLibraryArchiveManagerTests
    {
        /// <summary>
        /// A GUID name keeps each test's file apart from every other.
        /// </summary>
        private static string NewPath() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".library");

        /// <summary>
        /// A library file with groups only: materials hold WPF colours, which Mono can't load.
        /// </summary>
        private static string NewLibraryFile(params string[] groupNames)
        {
            var path = NewPath();
            // The root holds one childless group for each name passed in.
            new Library(new MaterialGroup("Root", groupNames.Select(n => new MaterialGroup(n, new MaterialTemplate[0])).ToArray())).Save(path, false);
            return path;
        }

        /// <summary>
        /// A zip holding one texture and its thumbnail for material 0007, as another library has them.
        /// </summary>
        private static ZipArchive SourceArchive(MemoryStream stream)
        {
            // leaveOpen is true so that disposing the writing archive, which finishes the zip,
            // leaves the MemoryStream usable. The stream is then rewound and reopened read-only.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                // Entry names are the folder, a backslash, the id and the extension. Here the
                // texture uses .jpg and the thumbnail .png.
                using (var entry = archive.CreateEntry(Library.TexturesBaseEntryName + "\\0007.jpg").Open())
                {
                    entry.Write(new byte[] { 1, 2, 3 }, 0, 3);
                }
                using (var entry = archive.CreateEntry(Library.ThumbnailsBaseEntryName + "\\0007.png").Open())
                {
                    entry.Write(new byte[] { 4, 5 }, 0, 2);
                }
            }
            stream.Position = 0;
            return new ZipArchive(stream, ZipArchiveMode.Read);
        }

        [Fact]
        public void LibrarySavedAndLoadedKeepsItsGroupsAndTextures()
        {
            var path = NewLibraryFile("Default");
            try
            {
                var manager = new MaterialLibraryArchiveManager();
                Assert.Equal(MaterialLibraryArchiveLoadStatus.Success, manager.Load(path).Status);
                manager.Library.Root.AddGroup("Fabrics").AddGroup("Cotton");
                using (var stream = new MemoryStream())
                using (var source = SourceArchive(stream))
                {
                    // The texture is copied under a new name, 0008.jpg. The thumbnail call passes
                    // no target name.
                    MaterialLibraryArchiveManager.CopyArchiveEntry(manager.Archive, MaterialLibraryArchiveManager.GetTextureEntry(source, "0007"), CompressionLevel.Optimal, Library.TexturesBaseEntryName + "\\0008.jpg");
                    MaterialLibraryArchiveManager.CopyArchiveEntry(manager.Archive, MaterialLibraryArchiveManager.GetThumbnailEntry(source, "0007"), CompressionLevel.NoCompression);
                }
                manager.Save();
                manager.Cleanup();

                var loaded = new MaterialLibraryArchiveManager();
                var result = loaded.Load(path);

                Assert.Equal(MaterialLibraryArchiveLoadStatus.Success, result.Status);
                Assert.Equal(new[] { "Default", "Fabrics", "Cotton" }, loaded.Library.Root.GetAllGroups().Select(g => g.Name));
                Assert.Same(loaded.Library.Root, loaded.Library.Root.GetGroupFromPath("Fabrics\\Cotton").Parent.Parent);
                Assert.Equal(new byte[] { 1, 2, 3 }, loaded.GetTextureFileBytes("0008"));
                Assert.Equal(".jpg", loaded.GetTextureExtension("0008"));
                // Texture 0007 was copied under another name, so no 0007 entry exists and its
                // bytes come back null. One texture and one thumbnail are counted.
                Assert.Null(loaded.GetTextureFileBytes("0007"));
                Assert.Equal(1, loaded.GetTextureCount());
                Assert.Equal(1, loaded.GetThumbnailCount());

                // Removing goes to the file with the next save.
                loaded.RemoveTexture("0008");
                loaded.Save();
                // Once saved, the removed texture's bytes are no longer found.
                Assert.Null(loaded.GetTextureFileBytes("0008"));
                loaded.Cleanup();
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        /// <summary>
        /// A backup without an information entry gets its counts from its content (reading the
        /// entry that ChangeRemovalState writes builds a settings object, which Mono can't load).
        /// </summary>
        public void BackupInformationIsWorkedOutFromTheLibraryInIt()
        {
            var path = NewLibraryFile("Default", "Fabrics");
            try
            {
                // This file has no information entry, so the counts come from its content: two
                // groups and no textures, with removal allowed. A file that does not exist gives
                // null.
                var information = MaterialLibraryArchiveManager.GetInformationFromArchive(path);
                Assert.Equal(2, information.GroupCount);
                Assert.Equal(0, information.TextureCount);
                Assert.True(information.IsRemovalAllowed);
                Assert.Null(MaterialLibraryArchiveManager.GetInformationFromArchive(path + ".missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
