/*
 * View model for the library reset confirmation. Show opens the reset window modally and returns
 * whether the user confirmed, together with the Backup choice. Reset stays disabled until the
 * typed unlock text, lowercased, equals the ResetLower resource. The constructor reads the library
 * file size so the backup size can be displayed.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using Quaneren.Core;

namespace Quaneren.Common.UI.LibraryFramework
{
    [Obfuscation(Exclude = true)]
    public class ResetLibraryDialog : ObservableObject
    {
        #region Construction

        public ResetLibraryDialog(string libraryLocation)
        {
            var sourceInfo = new FileInfo(libraryLocation);
            // FileInfo.Length throws FileNotFoundException when the library file does not exist,
            // so construction fails for a missing path.
            _backupSize = sourceInfo.Length;
        }

        public static ResetLibraryResult Show(string libraryLocation)
        {
            var dialog = new ResetLibraryDialog(libraryLocation);

            var result = new ResetLibraryWindow
            {
                DataContext = dialog,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            }.ShowDialog() is true;

            // The Backup choice is returned even when the window was not confirmed; callers should
            // check Reset first.
            return new ResetLibraryResult(result, dialog.Backup);
        }

        #endregion

        #region User Input

        private string _unlockString;

        public string UnlockString
        {
            get => _unlockString;
            set
            {
                Set(() => UnlockString, ref _unlockString, value);
                // ResetEnabled is computed from the unlock text, so its change must be announced
                // whenever the text changes.
                RaisePropertyChanged(() => ResetEnabled);
            }
        }

        /// <summary>
        /// The input is lowercased but not trimmed, so a leading or trailing space keeps Reset
        /// disabled.
        /// </summary>
        public bool ResetEnabled => !string.IsNullOrWhiteSpace(_unlockString) && _unlockString.ToLower() == Properties.Resources.ResetLower;

        #endregion

        #region Backup

        private readonly long _backupSize;

        private bool _backup = true;

        public bool Backup
        {
            get => _backup;
            set => Set(() => Backup, ref _backup, value);
        }

        /// <summary>
        /// Integer division by 1,000,000 truncates, so 2,500,000 bytes shows as 2.
        /// </summary>
        public string BackupSize => string.Format(Properties.Resources.FileSizeMegaBytes, _backupSize / 1000000);

        #endregion
    }
}
