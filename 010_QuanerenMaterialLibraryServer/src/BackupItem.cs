/*
 * Describes one backup file for display and selection. The constructor reads the file's path,
 * size, creation time and folder once, and keeps the library information passed with it. Selection
 * and lock state are the only parts that can change, and each change raises both a property
 * notification and a plain event.
 */
using System;
using System.IO;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// A class to manage a single restore/backup
    /// </summary>
    public class BackupItem:ObservableObject
    {
        public BackupItem(string fileName, string defaultLocation, MaterialLibraryInformation libraryInformation)
        {
            var file = new FileInfo(fileName);
            FileName = file.FullName;
            FileNameOnly = file.Name;
            // Bytes become kilobytes rounded up, so a 1500-byte file shows as 2 KB and an empty
            // file as 0; reading Length requires the file to exist.
            var size = (double)file.Length / 1024;
            FileSize = Math.Ceiling(size);
            CreatedOn = file.CreationTime;
            // Header is Unknown when the file has no parent folder, Default when the folder string
            // equals defaultLocation exactly (case-sensitive), and MyLocation otherwise.
            LocationHeader = file.DirectoryName == null ? Resources.Unknown : file.DirectoryName.Equals(defaultLocation) ? Resources.Default : MaterialLibrary.Server.Properties.Resources.MyLocation;
            Location = file.DirectoryName;
            LibraryInformation = libraryInformation;
            // Written to the field rather than the property, so no notification or IsLockedChanged
            // fires during construction; removal not allowed means locked.
            _isLocked = !libraryInformation.IsRemovalAllowed;
        }

        public string FileName { get; }
        public string FileNameOnly { get; }
        public double FileSize { get; }
        public DateTime CreatedOn { get; }
        public string LocationHeader { get; }
        public string Location { get; }
        public MaterialLibraryInformation LibraryInformation { get; }

        public event EventHandler IsSelectedChanged;
        private bool _isSelected = false;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                Set(() => IsSelected, ref _isSelected, value);
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsLockedChanged;
        private bool _isLocked = false;
        public bool IsLocked
        {
            get => _isLocked;
            set
            {
                Set(() => IsLocked, ref _isLocked, value);
                RaisePropertyChanged(() => LockVisibility);
                IsLockedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Visibility LockVisibility => _isLocked ? Visibility.Visible : Visibility.Collapsed;

        public override string ToString()
        {
            return "FileName: " + FileName + "\\n" +
                   string.Format("{0}: {1} (KB)\\n", "FileSize", FileSize) +
                   string.Format("{0}: {1}", "CreatedOn", CreatedOn);
        }
    }
}
