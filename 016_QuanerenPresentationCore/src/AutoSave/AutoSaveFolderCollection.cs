/*
 * Keeps a recent-items list that holds one entry for the configured auto-save folder and rebuilds
 * it whenever the settings raise their folder-changed event. The constructor subscribes to that
 * event before adding the first entry. The handler removes index 0 and then adds a fresh entry, so
 * it relies on the folder entry being the item at position 0.
 */
using System;
using Quaneren.Presentation.Core.FileSystem;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.AutoSave
{
    public class AutoSaveFolderCollection : RecentItemCollection
    {
        private readonly RecentItemManager _recentItemManager;
        private readonly IAutoSaveSettings _settings;

        public AutoSaveFolderCollection(RecentItemManager manager, IAutoSaveSettings settings)
        {
            _recentItemManager = manager ?? throw new ArgumentNullException(nameof(manager));
            _settings = settings;
            _settings.AutoSaveFolderChanged += AppSettings_AutoSaveFolderChanged;
            AddAutoSaveFolder();
        }

        private void AppSettings_AutoSaveFolderChanged(object sender, EventArgs e)
        {
            RemoveAt(0);
            AddAutoSaveFolder();
        }

        private void AddAutoSaveFolder()
        {
            var historyText = _settings.AutoSaveFolder;
            // The folder text is split at its last backslash: "C:\Data\Saves" gives the name
            // "Saves" and the path "C:\Data". A value with no backslash is used as both the name
            // and the path.
            var index = historyText.LastIndexOf('\\');
            var name = index == -1 ? historyText : historyText.Substring(index + 1, historyText.Length - index - 1);
            var path = index == -1 ? historyText : historyText.Substring(0, index);

            // The entry cannot be pinned, and both the open and the import commands call the
            // manager's OpenRecentFolder.
            var item = new RecentItem(@"AutoSaveFolder", name, path, false)
            {
                CanPin = false,
                OpenCommand = new RelayCommand<RecentItem>(_recentItemManager.OpenRecentFolder, false),
                ImportCommand = new RelayCommand<RecentItem>(_recentItemManager.OpenRecentFolder, false)
            };
            Add(item);
        }
    }
}
