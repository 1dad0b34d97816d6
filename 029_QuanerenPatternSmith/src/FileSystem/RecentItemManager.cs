/*
 * Keeps four lists for the recent-items menus: recent projects, pinned projects, recent folders
 * and pinned folders. Each list is loaded from its own file at construction, and Persist writes
 * all four back after each list change made here, except when AddToRecentProjects is called with
 * persist false. Adding or renaming a project also moves its folder to the top of the folder list.
 * Every item gets command objects that close over this manager, so open and import reach the host
 * while pin and remove act on the lists holding the item. Preview images are PNG files in the
 * previews folder, named by MakePreviewFileName and written by UpdateRecentPreview.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.PatternSmith.ProjectEditing;
using Quaneren.Presentation.Core.FileSystem;

namespace Quaneren.PatternSmith.FileSystem
{
    /// <summary>
    /// Keeps the lists of recently used projects and their folders (newest first), with the pinned
    /// items in lists of their own, and the preview image of each recent project. The lists are
    /// kept in the files the provider names; opening and importing goes through the host.
    /// </summary>
    public class RecentItemManager
    {
        /// <summary>
        /// Opens and imports files for the item commands; its CanOpenFile and CanImportFile answers
        /// enable or disable the project commands.
        /// </summary>
        private readonly IRecentItemHost _host;
        /// <summary>
        /// Supplies the four list file paths and the previews folder, which are read again on every
        /// Persist and preview call rather than cached.
        /// </summary>
        private readonly IRecentItemFileProvider _files;

        public RecentItemManager(IRecentItemHost host, IRecentItemFileProvider files)
        {
            _host = host;
            _files = files;

            // A missing or unreadable file yields an empty list, so construction does not fail on
            // bad list files.
            RecentProjects = Load(files.RecentProjectsFilePath);
            PinnedRecentProjects = Load(files.PinnedRecentProjectsFilePath);
            RecentFolders = Load(files.RecentFoldersFilePath);
            PinnedRecentFolders = Load(files.PinnedRecentFoldersFilePath);

            // Loaded items get their commands only here, because the commands close over this
            // manager's host and lists. Project items get open, import, pin and remove commands,
            // while folder items get no import command.
            foreach (var item in RecentProjects.Concat(PinnedRecentProjects))
                AttachProjectCommands(item);
            foreach (var item in RecentFolders.Concat(PinnedRecentFolders))
                AttachFolderCommands(item);
        }

        public RecentItemCollection RecentProjects { get; }

        public RecentItemCollection PinnedRecentProjects { get; }

        public RecentItemCollection RecentFolders { get; }

        public RecentItemCollection PinnedRecentFolders { get; }

        /// <summary>
        /// A list that cannot be read starts empty.
        /// </summary>
        private static RecentItemCollection Load(string filePath)
        {
            try
            {
                // Anything that Deserialize throws is logged, and the list starts empty in that
                // case.
                if (File.Exists(filePath))
                    return RecentItemCollection.Deserialize(filePath);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return new RecentItemCollection();
        }

        private void Persist()
        {
            // All four files are written each time, even when only one list changed, so the files
            // stay consistent with one another.
            RecentProjects.Serialize(_files.RecentProjectsFilePath);
            PinnedRecentProjects.Serialize(_files.PinnedRecentProjectsFilePath);
            RecentFolders.Serialize(_files.RecentFoldersFilePath);
            PinnedRecentFolders.Serialize(_files.PinnedRecentFoldersFilePath);
        }

        private static RecentItem Find(RecentItemCollection collection, string fileName)
        {
            // Matches FileName using ordinal case-insensitive comparison, so C:\Jobs\A and
            // c:\jobs\a count as one item; the first match wins.
            return collection.FirstOrDefault(i => string.Equals(i.FileName, fileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The recent or pinned project item of the file, or null.
        /// </summary>
        public RecentItem GetRecentItem(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            // The recent list is searched before the pinned one.
            return Find(RecentProjects, fileName) ?? Find(PinnedRecentProjects, fileName);
        }

        /// <summary>
        /// Puts the project (and its folder) at the top of the recent lists; a pinned project keeps
        /// its place. Returns the project's item.
        /// </summary>
        public RecentItem AddToRecentProjects(string fileName, bool persist = true)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            // If the project is pinned, neither project list changes: the pinned item is returned
            // and only the folder list moves.
            var item = Find(PinnedRecentProjects, fileName);
            if (item == null)
            {
                // Example: adding B to the recent list [A, B, C] removes B and reinserts it at
                // index 0, giving [B, A, C]; adding a new D to [A, B, C] gives [D, A, B, C].
                item = Find(RecentProjects, fileName);
                if (item != null)
                {
                    RecentProjects.Remove(item);
                }
                else
                {
                    // A new item is built from the file's icon name, file name and folder, starts
                    // unpinned, and receives project commands before it is inserted.
                    item = new RecentItem(FileIcons.GetFileImageName(fileName, 32, "File"), Path.GetFileName(fileName), FileUtilities.GetDirectoryName(fileName), false);
                    AttachProjectCommands(item);
                }

                RecentProjects.Insert(0, item);
                RecentProjects.MaximumCount = RecentProjects.MaximumCount;
            }

            // This runs for pinned projects too, so the folder of any added project moves up.
            AddToRecentFolders(FileUtilities.GetDirectoryName(fileName));

            // With persist false, the change lives only in memory until a later call that
            // persists.
            if (persist)
                Persist();

            return item;
        }

        private void AddToRecentFolders(string folder)
        {
            // A null or empty folder is ignored, and a pinned folder is left where it is.
            if (string.IsNullOrEmpty(folder) || Find(PinnedRecentFolders, folder) != null)
                return;

            var item = Find(RecentFolders, folder);
            if (item != null)
            {
                RecentFolders.Remove(item);
            }
            else
            {
                item = new RecentItem("Folder", folder, string.Empty, false);
                AttachFolderCommands(item);
            }

            RecentFolders.Insert(0, item);
            RecentFolders.MaximumCount = RecentFolders.MaximumCount;
        }

        /// <summary>
        /// A renamed or moved project keeps its place (and pin) under its new name.
        /// </summary>
        public void UpdateRecentItemFileName(string oldFileName, string newFileName)
        {
            // If the old name is unknown, the new name is treated as a plain add, which also
            // persists.
            var oldItem = GetRecentItem(oldFileName);
            if (oldItem == null)
            {
                AddToRecentProjects(newFileName);
                return;
            }

            // The new item replaces the old one at the same index of the list that held it, so
            // order and pin survive. The preview path is carried over so the existing image stays
            // linked. The old folder stays in the folder list.
            var collection = oldItem.IsPinned ? PinnedRecentProjects : RecentProjects;
            var index = collection.IndexOf(oldItem);
            var newItem = new RecentItem(FileIcons.GetFileImageName(newFileName, 32, "File"), Path.GetFileName(newFileName), FileUtilities.GetDirectoryName(newFileName), oldItem.IsPinned)
            {
                PreviewFilePath = oldItem.PreviewFilePath
            };
            AttachProjectCommands(newItem);
            collection[index] = newItem;

            AddToRecentFolders(FileUtilities.GetDirectoryName(newFileName));
            Persist();
        }

        /// <summary>
        /// A new, unused preview file name in the previews folder for the named project.
        /// </summary>
        public string MakePreviewFileName(string name)
        {
            // Creates the folder if needed so the returned path can be written. Example: the name
            // "Shirt.prj" gives Shirt.<32 hex digits>.png, with the Guid in N format and no
            // hyphens.
            Directory.CreateDirectory(_files.PreviewsPath);
            return Path.Combine(_files.PreviewsPath, $"{Path.GetFileNameWithoutExtension(name)}.{Guid.NewGuid():N}.png");
        }

        /// <summary>
        /// Writes the preview of the saved project to its recent item's preview file.
        /// </summary>
        public void UpdateRecentPreview(ProjectDocument document, BitmapSource preview)
        {
            var item = GetRecentItem(document.FileName);
            if (item == null || preview == null)
                return;

            try
            {
                // An item's first preview gets a new file name, and the lists are persisted at
                // once so the name is stored even if the image write below fails.
                if (string.IsNullOrWhiteSpace(item.PreviewFilePath))
                {
                    item.PreviewFilePath = MakePreviewFileName(item.Name);
                    Persist();
                }

                // FileMode.Create overwrites the earlier preview in the same file; any failure in
                // this block is logged and not rethrown.
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(preview));
                using (var result = FileUtilities.CallabexOpenStream(item.PreviewFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                    encoder.Save(result.Stream);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        #region Item Commands

        private void AttachProjectCommands(RecentItem item)
        {
            // CanExecute is false for a null parameter, so these two commands stay disabled when
            // no item is bound.
            item.OpenCommand = new RelayCommand<RecentItem>(i => _host.OpenFile(i.FileName), i => i != null && _host.CanOpenFile(i.FileName));
            item.ImportCommand = new RelayCommand<RecentItem>(i => _host.ImportFile(i.FileName), i => i != null && _host.CanImportFile(i.FileName));
            item.PinCommand = new RelayCommand<RecentItem>(i => TogglePin(i, RecentProjects, PinnedRecentProjects));
            item.RemoveCommand = new RelayCommand<RecentItem>(i => Remove(i, RecentProjects, PinnedRecentProjects));
            item.RemoveAllCommand = new RelayCommand(() => RemoveAll(RecentProjects));
            item.RemoveAllButThisCommand = new RelayCommand<RecentItem>(i => RemoveAllBut(i, RecentProjects));
        }

        private void AttachFolderCommands(RecentItem item)
        {
            // Folder items get no ImportCommand, and their open command has no CanExecute check.
            item.OpenCommand = new RelayCommand<RecentItem>(i => _host.OpenFile(i.FileName));
            item.PinCommand = new RelayCommand<RecentItem>(i => TogglePin(i, RecentFolders, PinnedRecentFolders));
            item.RemoveCommand = new RelayCommand<RecentItem>(i => Remove(i, RecentFolders, PinnedRecentFolders));
            item.RemoveAllCommand = new RelayCommand(() => RemoveAll(RecentFolders));
            item.RemoveAllButThisCommand = new RelayCommand<RecentItem>(i => RemoveAllBut(i, RecentFolders));
        }

        /// <summary>
        /// Moves the item between its recent and pinned lists, always to the top of the list it
        /// enters. Example: unpinning X with the recent list [A, B] gives [X, A, B].
        /// </summary>
        private void TogglePin(RecentItem item, RecentItemCollection recent, RecentItemCollection pinned)
        {
            if (item.IsPinned)
            {
                pinned.Remove(item);
                item.IsPinned = false;
                recent.Insert(0, item);
            }
            else
            {
                recent.Remove(item);
                item.IsPinned = true;
                pinned.Insert(0, item);
            }

            Persist();
        }

        /// <summary>
        /// Removing the item from both lists makes the command work whatever its pin state; its
        /// preview cache is removed too.
        /// </summary>
        private void Remove(RecentItem item, RecentItemCollection recent, RecentItemCollection pinned)
        {
            recent.Remove(item);
            pinned.Remove(item);
            item.RemovePreviewCache(_files.PreviewsPath);
            Persist();
        }

        /// <summary>
        /// Clears only the recent list; pinned items and their previews stay.
        /// </summary>
        private void RemoveAll(RecentItemCollection recent)
        {
            foreach (var item in recent.ToList())
                item.RemovePreviewCache(_files.PreviewsPath);
            recent.Clear();
            Persist();
        }

        private void RemoveAllBut(RecentItem keep, RecentItemCollection recent)
        {
            // ToList copies the matches first because items are removed from the same collection
            // inside the loop. The kept item is chosen by reference, not by file name, and pinned
            // items are untouched.
            foreach (var item in recent.Where(i => !ReferenceEquals(i, keep)).ToList())
            {
                recent.Remove(item);
                item.RemovePreviewCache(_files.PreviewsPath);
            }

            Persist();
        }

        #endregion
    }
}
