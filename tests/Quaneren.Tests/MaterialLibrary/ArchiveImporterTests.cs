using System;
using System.IO;
using System.Linq;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server;
using Quaneren.MaterialLibrary.Server.Importing;
using Xunit;

namespace Quaneren.Tests.MaterialLibrary
{
    /// <summary>
    /// The installer's merge (and the server's import) of a .library file: load the library,
    /// import the file's archive into it, save. Libraries hold groups only: materials hold WPF
    /// colours, which Mono can't load.
    /// </summary>
    public class ArchiveImporterTests
    {
        private static string NewLibraryFile(MaterialGroup root)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".library");
            new Library(root).Save(path, false);
            return path;
        }

        private static MaterialGroup Group(string name, params MaterialGroup[] groups)
        {
            return groups.Length == 0 ? new MaterialGroup(name, new MaterialTemplate[0]) : new MaterialGroup(name, groups);
        }

        private static ImportResult Merge(string libraryFile, byte[] importedFile)
        {
            var manager = new MaterialLibraryArchiveManager();
            manager.Load(libraryFile);
            var result = ArchiveImporter.Import(new ArchiveImporterParameters(new MemoryStream(importedFile), MaterialLibraryImportOptions.OverrideInCurrentGroup, manager));
            manager.Save();
            manager.Cleanup();
            return result;
        }

        [Fact]
        public void MergedLibraryGetsTheImportedGroupsBesideItsOwn()
        {
            var library = NewLibraryFile(Group("Root", Group("Default"), Group("Fabrics", Group("Wool"))));
            var imported = NewLibraryFile(Group("Root", Group("Fabrics", Group("Cotton", Group("Organic"))), Group("Vinyl")));
            try
            {
                var result = Merge(library, File.ReadAllBytes(imported));

                Assert.Null(result.Exception);
                var loaded = new MaterialLibraryArchiveManager();
                Assert.Equal(MaterialLibraryArchiveLoadStatus.Success, loaded.Load(library).Status);
                Assert.Equal(new[] { "Default", "Fabrics", "Wool", "Cotton", "Organic", "Vinyl" }, loaded.Library.Root.GetAllGroups().Select(g => g.Name));
                Assert.NotNull(loaded.Library.Root.GetGroupFromPath("Fabrics\\Cotton\\Organic"));
                loaded.Cleanup();
            }
            finally
            {
                File.Delete(library);
                File.Delete(imported);
            }
        }

        [Fact]
        public void FileThatIsNoLibraryComesBackAsAFailedImportAndLeavesTheLibrary()
        {
            var library = NewLibraryFile(Group("Root", Group("Default")));
            try
            {
                var result = Merge(library, new byte[] { 1, 2, 3, 4 });

                Assert.NotNull(result.Exception);
                var loaded = new MaterialLibraryArchiveManager();
                loaded.Load(library);
                Assert.Equal(new[] { "Default" }, loaded.Library.Root.GetAllGroups().Select(g => g.Name));
                loaded.Cleanup();
            }
            finally
            {
                File.Delete(library);
            }
        }
    }
}
