/*
 * Project editor General page that manages the list of default groups and the auto-save folder.
 * Each group raises RemoveRequested to ask to be removed. The page listens to every group while
 * active: it subscribes in Activate and AddGroup, and unsubscribes in Deactivate and in the
 * removal handler. The folder commands open the auto-save folder with the system if it exists, or
 * let the user pick a new one in a folder dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Actions;
using Quaneren.PatternSmith.Properties;
using Quaneren.PatternSmith.Composition;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.SelectFolder;
using ApplicationResources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Preferences.Options.Project
{
    public class General : OptionItemContext
    {
        /// <summary>
        /// Stored as given and used only to get an owner window for the folder dialog.
        /// </summary>
        private readonly RequestWindowReferenceProxy _requestWindowReferenceProxy;

        public General(RequestWindowReferenceProxy requestWindowReferenceProxy)
        {
            _requestWindowReferenceProxy = requestWindowReferenceProxy;
        }

        public override string Header
        {
            get { return ApplicationResources.General; }
        }

        public IProjectSettingsSource SettingsSource
        {
            get { return AppSettings.Default.ProjectSettings; }
        }

        public override void Activate()
        {
            base.Activate();
            // Subscribes to every existing group so its remove request is acted on. Activate and
            // Deactivate must alternate, or the handler would be attached more than once.
            foreach (GroupSettings item in SettingsSource.DefaultGroups)
            {
                item.RemoveRequested += Group_RemoveRequested;
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Detaches the same handler from each group, so the groups stop holding a reference to
            // this page.
            foreach (GroupSettings item in SettingsSource.DefaultGroups)
            {
                item.RemoveRequested -= Group_RemoveRequested;
            }
        }

        /**************************************************************************************/
        #region AddGroup
        private RelayCommand _addGroupCommand;
        public RelayCommand AddGroupCommand => _addGroupCommand ??
                                               (_addGroupCommand = new RelayCommand(AddGroup));

        private void AddGroup()
        {
            // The current count selects the next group's settings; with three groups,
            // GetNextGroupSettings receives 3.
            GroupSettings newGroup = GroupSettings.GetNextGroupSettings(SettingsSource.DefaultGroups.Count);
            // Subscribed before the group is added, so a new group can be removed just like those
            // hooked in Activate.
            newGroup.RemoveRequested += Group_RemoveRequested;
            SettingsSource.DefaultGroups.Add(newGroup);
        }

        private void Group_RemoveRequested(object sender, EventArgs e)
        {
            // The sender is the group asking to be removed; a sender of any other type fails the
            // cast.
            GroupSettings group = (GroupSettings) sender;
            // Unsubscribes first, so the removed group keeps no reference to the page.
            group.RemoveRequested -= Group_RemoveRequested;
            SettingsSource.DefaultGroups.Remove(group);
        }
        #endregion

        /****************************************************************************/
        private static void OpenAutoSaveFolder()
        {
            // A missing or unset folder shows an information message instead of calling
            // Process.Start.
            if (!Directory.Exists(AppSettings.Default.AutoSaveFolder))
            {
                UniformMessageBox.ShowInformation(ApplicationResources.FolderDoesNotExist);
                return;
            }

            Process.Start(AppSettings.Default.AutoSaveFolder);
        }

        /****************************************************************************/
        #region OpenAutoSaveFolder command

        private RelayCommand _openAutoSaveFolderCommand;

        public RelayCommand OpenAutoSaveFolderCommand => _openAutoSaveFolderCommand ??
                                                         (_openAutoSaveFolderCommand = new RelayCommand(OpenAutoSaveFolder));

        #endregion

        /****************************************************************************/
        private void ChooseAutoSaveFolder()
        {
            // The dialog starts from whatever ValidateInitialDirectory returns for the stored
            // auto-save folder.
            var dialog = new FolderSelectDialog
            {
                InitialDirectory = FileUtilities.ValidateInitialDirectory(AppSettings.Default.AutoSaveFolder)
            };

            // Only a confirmed choice replaces the stored folder.
            if (dialog.ShowDialog(_requestWindowReferenceProxy.GetWindowReference()))
            {
                AppSettings.Default.AutoSaveFolder = dialog.FolderName;
            }
        }

        /****************************************************************************/
        #region ChooseAutoSaveFolder command

        private RelayCommand _chooseAutoSaveFolderCommand;

        public RelayCommand ChooseAutoSaveFolderCommand => _chooseAutoSaveFolderCommand ??
                                                           (_chooseAutoSaveFolderCommand = new RelayCommand(ChooseAutoSaveFolder));

        #endregion
    }
}
