/*
 * Keeps one default material group path per computer name, plus a command that clears all of them.
 * Lookups compare names without regard to case. AddOrUpdateDefaultMaterialGroup changes an
 * existing entry in place or appends a new one. Adding and clearing both refresh the command's
 * CanExecute, so the command is enabled only while entries exist.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Quaneren.Core.IO;
using Quaneren.MaterialLibrary.Server.Properties;
using Quaneren.Presentation.Core;
using RelayCommand = GalaSoft.MvvmLight.CommandWpf.RelayCommand;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class AppSettings
    {
        private ObservableCollection<DefaultMaterialGroup> _defaultMaterialGroups = DefaultMaterialGroupsDefault;

        public ObservableCollection<DefaultMaterialGroup> DefaultMaterialGroups
        {
            get => _defaultMaterialGroups;
            set => Set(() => DefaultMaterialGroups, ref _defaultMaterialGroups, value);
        }

        /// <summary>
        /// Both sides are lower-cased, so "PC01" and "pc01" match. Returns null when no entry has
        /// that name.
        /// </summary>
        public DefaultMaterialGroup GetDefaultMaterialGroup(string computerName) =>
            DefaultMaterialGroups.FirstOrDefault(i => i.ComputerName.ToLower().Equals(computerName.ToLower()));

        /// <summary>
        /// The same lookup, using the computer name carried in the named-pipe client information.
        /// </summary>
        public DefaultMaterialGroup GetDefaultMaterialGroup(NamedPipeClientServerInformation information) =>
            DefaultMaterialGroups.FirstOrDefault(i => i.ComputerName.ToLower().Equals(information.ComputerName.ToLower()));

        public void AddOrUpdateDefaultMaterialGroup(string computerName, string groupPath)
        {
            var existing = GetDefaultMaterialGroup(computerName);
            if (existing is not null)
            {
                // An in-place update neither changes the count nor raises a collection change, so
                // CanExecute needs no refresh here.
                existing.GroupPath = groupPath;
                return;
            }

            DefaultMaterialGroups.Add(new DefaultMaterialGroup(computerName, groupPath));
            ClearMaterialGroupDefaultsCommand.RaiseCanExecuteChanged();
        }

        #region ClearMaterialGroupDefaultsCommand

        private RelayCommand _clearMaterialGroupDefaultsCommand;

        private void ClearMaterialGroupDefaults()
        {
            if (UniformMessageBox.ShowWarning(Resources.ClearMaterialGroupsConfirmation,
                    MessageBoxButton.YesNo, null) == MessageBoxResult.No)
            {
                return;
            }

            DefaultMaterialGroups.Clear();
            ClearMaterialGroupDefaultsCommand.RaiseCanExecuteChanged();
        }

        private bool CanClearMaterialGroupDefaults() => DefaultMaterialGroups.Count > 0;

        /// <summary>
        /// Created once on first access. CanClearMaterialGroupDefaults keeps it disabled while the
        /// list is empty.
        /// </summary>
        public RelayCommand ClearMaterialGroupDefaultsCommand => _clearMaterialGroupDefaultsCommand ??= new RelayCommand(ClearMaterialGroupDefaults, CanClearMaterialGroupDefaults);

        #endregion
    }
}
