using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server;
using Quaneren.MaterialLibrary.Server.Actions;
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

        /// <summary>
        /// The server's own import (no client pipe) through the library manager's import handler:
        /// an archive that brings groups alone is a change, so the library file is saved with them.
        /// The handler is called as the manager's worker does: the worker's ProcessAction does not
        /// compile under Mono (its rights check calls Dispatcher.Invoke&lt;T&gt;, which Mono's
        /// WindowsBase lacks), and LoadArchive reads AppSettings, which Mono cannot build.
        /// </summary>
        [Fact]
        public void ServerImportOfGroupsOnlyIsSavedToTheLibraryFile()
        {
            var library = NewLibraryFile(Group("Root", Group("Default")));
            var imported = NewLibraryFile(Group("Root", Group("Vinyl", Group("Matte"))));
            var manager = new MaterialLibraryManager(Dispatcher.CurrentDispatcher, null, null);
            try
            {
                ((MaterialLibraryArchiveManager)typeof(MaterialLibraryManager)
                    .GetField("_libraryArchiveManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager)).Load(library);
                typeof(MaterialLibraryManager).GetMethod("ImportLibrary", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manager,
                    new object[] { new ImportLibraryAction(null, null, ".library", File.ReadAllBytes(imported), MaterialLibraryImportOptions.Skip) });
                manager.Cleanup();

                var loaded = new MaterialLibraryArchiveManager();
                loaded.Load(library);
                Assert.Equal(new[] { "Default", "Vinyl", "Matte" }, loaded.Library.Root.GetAllGroups().Select(g => g.Name));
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
