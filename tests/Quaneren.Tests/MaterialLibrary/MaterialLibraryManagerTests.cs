/*
 * Checks three things about the material library manager: how a group's path is built, which right
 * the set-default action demands, and that moving a library carries over edits made only in
 * memory. The move test saves a small library to a temporary file and reaches the manager's
 * archive manager through a private field. It loads and edits the library there, calls the private
 * move handler directly, and reads the moved file back with a separate archive manager. Both
 * temporary files are removed in the finally block whatever the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.Materials;
using Quaneren.MaterialLibrary.Server;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.MaterialLibrary.Server.Data;
using Xunit;

namespace Quaneren.Tests.MaterialLibrary
{
    /// <summary>
    /// The library manager's handlers, called as its worker does (see ArchiveImporterTests).
    /// </summary>
    public class MaterialLibraryManagerTests
    {
        /// <summary>
        /// With no children the group gets an empty template array, so Group("Wool") is a leaf;
        /// with children it is built from those groups instead.
        /// </summary>
        private static MaterialGroup Group(string name, params MaterialGroup[] groups)
        {
            return groups.Length == 0 ? new MaterialGroup(name, new MaterialTemplate[0]) : new MaterialGroup(name, groups);
        }

        [Fact]
        public void PathOfTheRootIsRootAndOfAGroupStartsWithRoot()
        {
            var wool = Group("Wool");
            var root = Group("Root", Group("Fabrics", wool));

            Assert.Equal("Root", MaterialLibraryManager.GetGroupPath(root));
            // The path joins the names from the root down with backslashes: Wool under Fabrics
            // under Root gives Root\Fabrics\Wool.
            Assert.Equal("Root\\Fabrics\\Wool", MaterialLibraryManager.GetGroupPath(wool));
        }

        [Fact]
        public void SettingTheDefaultGroupNeedsTheEditingRight()
        {
            // The manager runs an action only for a client whose rights hold every flag it needs.
            Assert.Equal(SecurityRights.AllowEditing, new SetDefaultMaterialGroupAction(null, "Root\\Wool").SecurityRights);
        }

        [Fact]
        public void MovedLibraryKeepsTheEditsNotYetSaved()
        {
            var library = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".library");
            var moved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".library");
            new Library(Group("Root", Group("Default"))).Save(library, false);
            var manager = new MaterialLibraryManager(Dispatcher.CurrentDispatcher, null, null);
            // Mono's Dispatcher cannot queue the move's callback: with no dispatcher none is queued.
            typeof(MaterialLibraryManager).GetField("_dispatcher", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, null);
            try
            {
                // The edit is made on this instance, the manager's own, so the moved file can only
                // show it if the move writes the loaded library.
                var archiveManager = (MaterialLibraryArchiveManager)typeof(MaterialLibraryManager)
                    .GetField("_libraryArchiveManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
                archiveManager.Load(library);
                // An edit, as the group handlers make it: in the loaded library only.
                archiveManager.Library.Root.AddGroup("Vinyl");

                typeof(MaterialLibraryManager).GetMethod("MoveLibrary", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(manager, new object[] { new MoveLibraryAction(moved) });
                manager.Cleanup();

                var loaded = new MaterialLibraryArchiveManager();
                loaded.Load(moved);
                // Vinyl appears only if the in-memory library was written to the new path, not the
                // saved file, which holds Default alone.
                Assert.Equal(new[] { "Default", "Vinyl" }, loaded.Library.Root.GetAllGroups().Select(g => g.Name));
                loaded.Cleanup();
            }
            finally
            {
                // File.Delete does not throw for a missing file, so cleanup also runs when the
                // move never created one.
                File.Delete(library);
                File.Delete(moved);
            }
        }
    }
}
