/*
 * Exercises the material library on its own. Group trees are built in memory with the Group and
 * Leaf helpers, written to a uniquely named temporary .library file through Library.Save, then
 * read back with Library.Load or queried for textures by path. Each test that touches a file
 * deletes it in a finally block, so a failing assert leaves nothing behind. The texture test
 * writes entries straight into the saved zip, so Save has to run before that archive is opened for
 * update.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Xunit;

namespace Quaneren.Tests.Core
{
    public class MaterialLibraryTests
    {
        /// <summary>
        /// Builds a group whose children are subgroups. Leaf below builds a childless one by
        /// passing an empty template array instead, so the two constructors cover branches and
        /// leaves.
        /// </summary>
        private static MaterialGroup Group(string name, params MaterialGroup[] groups) => new MaterialGroup(name, groups);

        private static MaterialGroup Leaf(string name) => new MaterialGroup(name, new MaterialTemplate[0]);

        [Fact]
        public void LibrarySavedAndLoadedBackKeepsTheGroupTree()
        {
            var root = Group("Root", Group("Fabrics", Leaf("Cotton"), Leaf("Wool")), Leaf("Vinyl"));
            // One nested group is marked hidden so the round trip checks that this flag survives
            // saving, not just the names.
            root.GetGroupFromPath("Fabrics\\Wool").HideGroup = true;
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".library");
            try
            {
                new Library(root).Save(path, false);
                var loaded = Library.Load(path);

                Assert.NotNull(loaded);
                // GetAllGroups lists the groups depth first and without the root: Fabrics comes
                // before its children Cotton and Wool, and Vinyl follows them.
                Assert.Equal(new[] { "Fabrics", "Cotton", "Wool", "Vinyl" }, loaded.Root.GetAllGroups().Select(g => g.Name));
                var wool = loaded.Root.GetGroupFromPath("Fabrics\\Wool");
                Assert.True(wool.HideGroup);
                // Parent links are rebuilt on load: Wool's parent is Fabrics, and Fabrics' parent
                // is the loaded root object itself. Path runs from just below the root down to the
                // group.
                Assert.Same(loaded.Root, wool.Parent.Parent);
                Assert.Equal(new[] { "Fabrics", "Wool" }, wool.Path.Select(g => g.Name));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TexturesAreClonedExtractedAndKeptWhenTheLibraryIsSavedAgain()
        {
            var library = new Library(Group("Root", Leaf("Fabrics")));
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".library");
            var extracted = path + ".jpg";
            var texture = new byte[] { 1, 2, 3, 4, 5 };
            try
            {
                library.Save(path, false);
                // The texture entry goes straight into the saved archive, named by the textures
                // folder, a backslash, the id and the extension.
                using (var archive = new ZipArchive(File.Open(path, FileMode.Open), ZipArchiveMode.Update))
                using (var entry = archive.CreateEntry(Library.TexturesBaseEntryName + "\\0001.jpg").Open())
                {
                    entry.Write(texture, 0, texture.Length);
                }

                // The clone copies texture 0001 to 0002 in the file, and the second Save has to
                // keep both entries, as the HasTexture asserts check.
                library.CloneTexture(path, "0001", "0002");
                library.Save(path, false);

                Assert.True(library.HasTexture(path, "0001"));
                Assert.True(library.HasTexture(path, "0002"));
                Assert.False(library.HasTexture(path, "0003"));
                Assert.Equal(".jpg", library.GetTextureExtension(path, "0002"));
                // ExtractTexture writes the entry's bytes to the target file and returns true when
                // the id exists, and returns false for an id with no entry.
                Assert.True(library.ExtractTexture(path, "0002", extracted));
                Assert.Equal(texture, File.ReadAllBytes(extracted));
                Assert.False(library.ExtractTexture(path, "0003", extracted));
            }
            finally
            {
                File.Delete(path);
                File.Delete(extracted);
            }
        }

        [Fact]
        public void LoadOfAFileThatIsNoArchiveGivesNull()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".library");
            // Plain text cannot be opened as a zip, and Load reports that with null instead of
            // throwing.
            File.WriteAllText(path, "not a zip");
            try
            {
                Assert.Null(Library.Load(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void GroupPathsMovesAndRemovals()
        {
            var root = Group("Root", Group("A", Leaf("B")), Leaf("C"), Leaf("D"));

            // A path fails when any one of its segments is missing, whether that is the last
            // segment or the first.
            Assert.Null(root.GetGroupFromPath("A\\X"));
            Assert.Null(root.GetGroupFromPath("X\\B"));

            // Moving D up swaps it with C. Moving the first group up leaves the order unchanged.
            root.MoveGroup(root.GetGroupFromPath("D"), MaterialGroupDirection.Up);
            Assert.Equal(new[] { "A", "D", "C" }, root.Groups.Select(g => g.Name));
            root.MoveGroup(root.Groups[0], MaterialGroupDirection.Up);
            Assert.Equal("A", root.Groups[0].Name);

            var b = root.GetGroupFromPath("A\\B");
            // MoveToRoot puts B directly under the root, so its old path no longer resolves.
            // TotalGroupCount still counts B together with A, C and D, which gives 4.
            b.MoveToRoot();
            Assert.Same(root, b.Parent);
            Assert.Null(root.GetGroupFromPath("A\\B"));
            Assert.Equal(4, root.TotalGroupCount);

            b.RemoveFromParent();
            Assert.Equal(3, root.TotalGroupCount);
            // The root has no parent, so asking it to remove itself throws.
            Assert.Throws<InvalidOperationException>(() => root.RemoveFromParent());
        }
    }
}
