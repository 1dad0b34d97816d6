/*
 * Runs the main window's commands for the backup list and for the security roles and computers,
 * and answers which rights and role name a connecting computer gets. Each command is created on
 * first access and kept, and its can-execute check reads the items' IsSelected and IsLocked flags.
 * Item selection handlers raise CanExecuteChanged so bound controls refresh. Role and computer
 * edits change the observable collection first, then apply the same change to AppSettings.Default
 * and save. Removing roles moves affected permissions to the role named by the User resource.
 * Remote computers with no permission entry get the first role item's rights.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.MaterialLibrary.Server.Data;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Command;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Unity;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class MainWindowContext : ObservableObject, ISecurityRightsProvider, IForceClosingApplication
    {
        #region Backup Commands

        #region Open Command

        /// <summary>
        /// True only when exactly one backup is selected, so zero or two selections disable
        /// opening; for example two selected items give a count of 2 and false.
        /// </summary>
        private bool CanOpenSelectedBackupLocation()
        {
            return BackupItemCollection.Count(i => i.IsSelected) == 1;
        }

        public RelayCommand OpenSelectedBackupLocationCommand
        {
            // Built on first read and cached, so every binding and every RaiseCanExecuteChanged
            // call uses the same command instance.
            get { return _openSelectedBackupLocationCommand ?? (_openSelectedBackupLocationCommand = new RelayCommand(OpenSelectedBackupLocation, CanOpenSelectedBackupLocation)); }
        }

        #endregion Open Command

        #region Lock Command

        private void LockSelectedBackups()
        {
            // Repeats the can-execute test because the method can run without the command's check
            // and must not act when nothing selected is still unlocked.
            if (!CanLockSelectedBackups()) { return; }
            // ToList fixes the set of matching items before any IsLocked is changed and also
            // supplies List.ForEach; already locked items are left alone.
            BackupItemCollection.Where(i => i.IsSelected && !i.IsLocked).ToList().ForEach(i => i.IsLocked = true);
        }

        private bool CanLockSelectedBackups()
        {
            return BackupItemCollection.Any(i => i.IsSelected && !i.IsLocked);
        }

        public RelayCommand LockSelectedBackupsCommand
        {
            get { return _lockSelectedBackupsCommand ?? (_lockSelectedBackupsCommand = new RelayCommand(LockSelectedBackups, CanLockSelectedBackups)); }
        }

        #endregion Lock Command

        #region Unlock Command

        private void UnlockSelectedBackups()
        {
            if (!CanUnlockSelectedBackups()) { return; }
            // Same pattern as locking: only selected items that are currently locked are touched.
            BackupItemCollection.Where(i => i.IsSelected && i.IsLocked).ToList().ForEach(i => i.IsLocked = false);
        }

        private bool CanUnlockSelectedBackups()
        {
            return BackupItemCollection.Any(i => i.IsSelected && i.IsLocked);
        }

        public RelayCommand UnlockSelectedBackupsCommand
        {
            get { return _unlockSelectedBackupsCommand ?? (_unlockSelectedBackupsCommand = new RelayCommand(UnlockSelectedBackups, CanUnlockSelectedBackups)); }
        }

        #endregion Unlock Command

        #region Delete Selected Command

        private void DeleteSelectedBackups()
        {
            if (!CanDeleteSelectedBackups()) { return; }

            List<BackupItem> l = BackupItemCollection.Where(i => i.IsSelected).ToList();
            if (l.Count == 0) { return; }

            // One selected item puts its file name into the prompt; two or more use the generic
            // text. The count includes selected locked items, even though they are skipped below.
            String title = l.Count > 1 ? Properties.Resources.DeleteSelectedBackups : String.Format(Properties.Resources.DeleteSingleBackup, l[0].FileNameOnly);
            // Only an explicit No cancels; any other result goes on to delete.
            if (UniformMessageBox.ShowConfirmation(title) == MessageBoxResult.No) { return; }

            // Iterates the snapshot l, so removing from BackupItemCollection inside the loop is
            // allowed. Because && short-circuits, the recycle-bin call runs only for unlocked
            // items, and an item is removed and logged only when that call returns true; a failed
            // move leaves it listed.
            foreach (var i in l.Where(i => !i.IsLocked && FileUtilities.DeleteFileToRecycleBin(i.FileName)))
            {
                // Handlers are detached before removal so a removed item no longer calls back into
                // this context.
                i.IsSelectedChanged -= BackupItem_IsSelectedChanged;
                i.IsLockedChanged -= BackupItem_IsLockedChanged;
                BackupItemCollection.Remove(i);
                OperationEventLog.Add(Properties.Resources.BackupMovedToRecycleBin, i.FileName, ServerOperationEventIcon.None);
            }
        }

        /// <summary>
        /// Needs at least one item that is both selected and unlocked; a selection made only of
        /// locked backups keeps Delete disabled.
        /// </summary>
        private bool CanDeleteSelectedBackups()
        {
            return BackupItemCollection.Any(i => i.IsSelected && !i.IsLocked);
        }

        public RelayCommand DeleteSelectedBackupsCommand
        {
            get { return _deleteSelectedBackupsCommand ?? (_deleteSelectedBackupsCommand = new RelayCommand(DeleteSelectedBackups, CanDeleteSelectedBackups)); }
        }

        #endregion Delete Selected Command

        #region Delete All Command

        private void DeleteAllBackups()
        {
            String message = Properties.Resources.DeleteAllBackups;
            if (UniformMessageBox.ShowConfirmation(message) == MessageBoxResult.No) { return; }

            // Ignores selection and snapshots every unlocked item with ToList, because the loop
            // removes from the collection it would otherwise be enumerating.
            foreach (var i in BackupItemCollection.Where(i => !i.IsLocked).ToList())
            {
                i.IsSelectedChanged -= BackupItem_IsSelectedChanged;
                i.IsLockedChanged -= BackupItem_IsLockedChanged;
                BackupItemCollection.Remove(i);
                // Here the item is removed and logged whatever the recycle-bin call returns,
                // unlike the delete-selected path, which keeps items whose move fails.
                FileUtilities.DeleteFileToRecycleBin(i.FileName);
                OperationEventLog.Add(Properties.Resources.BackupMovedToRecycleBin, i.FileName, ServerOperationEventIcon.None);
            }
        }

        private bool CanDeleteAllBackups()
        {
            // Enabled while at least one backup is unlocked; an empty list or one where all items
            // are locked disables it.
            return BackupItemCollection.Any(i => !i.IsLocked);
        }

        public RelayCommand DeleteAllBackupsCommand
        {
            get { return _deleteAllBackupsCommand ?? (_deleteAllBackupsCommand = new RelayCommand(DeleteAllBackups, CanDeleteAllBackups)); }
        }

        #endregion Delete All Command

        #endregion Backup Commands

        #region Security Roles Properties

        public ObservableCollection<SecurityRoleItem> SecurityRoleItems { get; }

        public IEnumerable<SecurityRoleItem> ExclusiveSecurityRoleItems
        {
            // Skip(1) leaves out the first role item, the one GetSecurityRoleItem callers never
            // see here and that GetSecurityRights uses as the default for unlisted remote
            // computers. This is a computed view with no notification of its own, so every role
            // change raises its property change by hand.
            get { return SecurityRoleItems.Skip(1); }
        }

        #endregion Security Roles Properties

        #region Security Users Properties

        public String SecurityUsersHeader
        {
            // While network computers are being detected the header shows the progress percentage;
            // otherwise it shows the plain Computers label.
            get { return _isDetectingNetworkComputers ? String.Format(Properties.Resources.MachineDetection,_detectionProgressPercentage) : Properties.Resources.Computers; }
        }

        public SecurityUserItemCollection SecurityUserItems { get; }

        public ICollectionView SecurityUserItemsView
        {
            get
            {
                // The default view is shared for this collection, so each read sets a fresh
                // natural-order comparer on User.Name, ascending, on that same view.
                var v = (ListCollectionView)CollectionViewSource.GetDefaultView(SecurityUserItems);
                v.CustomSort = new NaturalSortComparer("User.Name", ListSortDirection.Ascending);
                return v;
            }
        }

        #endregion Security Users Properties

        #region Security Permissions Properties

        public ObservableCollection<SecurityPermissionItem> SecurityPermissionItems { get; }

        #endregion Security Permissions Properties

        public SecurityRights GetSecurityRights(NamedPipeBase pipe)
        {
            // Local pipe connections get all rights with no lookup.
            if (pipe.ClientServerInformation.IsLocalConnection) { return SecurityRights.All; }

            // Compares computer names case-insensitively by lower-casing both sides; if several
            // entries match, the first wins.
            SecurityPermissionItem item = SecurityPermissionItems.FirstOrDefault(i => i.UserName.ToLower().Equals(pipe.ClientServerInformation.ComputerName.ToLower()));
            // An unlisted remote computer gets the rights of SecurityRoleItems[0]; for example a
            // remote PC7 with no permission entry gets whatever rights that first role holds.
            return item == null ? SecurityRoleItems[0].Role.Rights : item.RoleItem.Role.Rights;
        }

        public String GetSecurityRole(String computerName)
        {
            // A permission entry's role name takes priority. Without one, this machine's own name
            // gives the Administrator label and any other name gives Everyone.
            SecurityPermissionItem item = SecurityPermissionItems.FirstOrDefault(i => i.UserName.ToLower().Equals(computerName.ToLower()));
            if (item != null) { return item.RoleItem.Role.Name; }
            return Environment.MachineName.ToLower().Equals(computerName.ToLower()) ? Properties.Resources.Administrator : Properties.Resources.Everyone;
        }

        #region Security Roles

        #region Item Event Handlers

        /// <summary>
        /// Only the remove-selected command depends on role selection, so it is the one refreshed.
        /// </summary>
        private void SecurityRoleItem_IsSelectedChanged(object sender, EventArgs e)
        {
            ((RelayCommand)RemoveSelectedSecurityRolesCommand).RaiseCanExecuteChanged();
        }

        #endregion Item Event Handlers

        /// <summary>
        /// Roles are created through here so each one carries the selection handler; an item built
        /// some other way would not refresh the remove command.
        /// </summary>
        private SecurityRoleItem GetSecurityRoleItem(SecurityRole role, SecurityRoleItemFlags itemFlags)
        {
            var item = new SecurityRoleItem(this, role, itemFlags);
            item.IsSelectedChanged += SecurityRoleItem_IsSelectedChanged;
            return item;
        }

        private void AddSecurityRole()
        {
            var name = SecurityNameDialog.ShowDialog(Properties.Resources.NewRole);
            // A null or blank name from the dialog counts as cancelling.
            if (String.IsNullOrWhiteSpace(name)) { return; }

            // Duplicate names are rejected case-insensitively, so Editors and editors clash.
            if (SecurityRoleItems.FirstOrDefault(i => i.Role.Name.ToLower().Equals(name.ToLower())) != null)
            {
                UniformMessageBox.ShowWarning(String.Format(Properties.Resources.RoleAlreadyExists, name));
                return;
            }

            // A new role starts with no rights and all item flags, which makes it removable later.
            var role = new SecurityRole(name, SecurityRights.None);
            var item = GetSecurityRoleItem(role, SecurityRoleItemFlags.All);
            SecurityRoleItems.Add(item);
            RaisePropertyChanged(() => ExclusiveSecurityRoleItems);
            ((RelayCommand)RemoveAllSecurityRolesCommand).RaiseCanExecuteChanged();
            ((RelayCommand)RemoveSelectedSecurityRolesCommand).RaiseCanExecuteChanged();

            // Settings are changed only after the in-memory list has been updated, and they are
            // saved right away.
            AppSettings.Default.SecurityRoles.Add(role);
            AppSettings.Default.Save();
        }

        public GestureCommand AddSecurityRoleCommand
        {
            get { return _addSecurityRoleCommand ?? (_addSecurityRoleCommand = new GestureCommand(AddSecurityRole, Key.Add)); }
        }

        private void ValidateSecurityPermissions()
        {
            foreach (var item in SecurityPermissionItems)
            {
                // A permission whose role name still exists keeps its role. This comparison is
                // case-sensitive, unlike the duplicate check when adding.
                if (SecurityRoleItems.Any(i => i.Role.Name.Equals(item.RoleItem.Role.Name))) { continue; }
                // Every other permission is moved to the role whose name equals the User resource.
                // First throws if no such role is left, so that role must stay in the list.
                item.RoleItem = SecurityRoleItems.First(i => i.Role.Name.Equals(Properties.Resources.User));
            }
        }

        public void RemoveSecurityRole(SecurityRoleItem item)
        {
            // A public entry point for removing a single role. Only an explicit No cancels, and
            // the item's removability is not checked here.
            if (UniformMessageBox.ShowConfirmation(String.Format(Properties.Resources.RemoveRoleMessage, item.Role.Name)) == MessageBoxResult.No) { return; }
            SecurityRoleItems.Remove(item);
            ValidateSecurityPermissions();
            RaisePropertyChanged(() => ExclusiveSecurityRoleItems);
            ((RelayCommand)RemoveAllSecurityRolesCommand).RaiseCanExecuteChanged();
            ((RelayCommand)RemoveSelectedSecurityRolesCommand).RaiseCanExecuteChanged();

            // If settings hold no role with that exact name, the method returns before saving, so
            // only the in-memory list changes.
            SecurityRole role = AppSettings.Default.SecurityRoles.FirstOrDefault(u => u.Name.Equals(item.Role.Name));
            if (role == null) { return; }
            AppSettings.Default.SecurityRoles.Remove(role);
            AppSettings.Default.Save();
        }

        private void RemoveSelectedSecurityRoles()
        {
            // Only roles that are both selected and removable are taken, so fixed roles stay even
            // when selected.
            List<SecurityRoleItem> l = SecurityRoleItems.Where(i => i.IsSelected && i.IsRemovable).ToList();
            if (l.Count == 0) { return; }
            if (UniformMessageBox.ShowConfirmation(Properties.Resources.RemoveSelectedRoles) == MessageBoxResult.No) { return; }
            foreach (SecurityRoleItem item in l)
            {
                SecurityRoleItems.Remove(item);
                SecurityRole role = AppSettings.Default.SecurityRoles.FirstOrDefault(u => u.Name.Equals(item.Role.Name));
                if (role == null) { return; }
                AppSettings.Default.SecurityRoles.Remove(role);
            }
            // Permissions are checked once after all removals, so one pass covers every removed
            // role.
            ValidateSecurityPermissions();
            RaisePropertyChanged(() => ExclusiveSecurityRoleItems);
            ((RelayCommand)RemoveAllSecurityRolesCommand).RaiseCanExecuteChanged();
            ((RelayCommand)RemoveSelectedSecurityRolesCommand).RaiseCanExecuteChanged();
            AppSettings.Default.Save();
        }

        private bool CanRemoveSelectedSecurityRoles()
        {
            return SecurityRoleItems.Any(i => i.IsSelected && i.IsRemovable);
        }

        public GestureCommand RemoveSelectedSecurityRolesCommand
        {
            get { return _removeSelectedSecurityRolesCommand ?? (_removeSelectedSecurityRolesCommand = new GestureCommand(RemoveSelectedSecurityRoles, CanRemoveSelectedSecurityRoles, Key.Delete)); }
        }

        private void RemoveAllSecurityRoles()
        {
            if (UniformMessageBox.ShowConfirmation(Properties.Resources.RemoveAllRoles) == MessageBoxResult.No) { return; }
            // Selects items by the CanRemoveRole flag, while the can-execute check uses
            // IsRemovable.
            var list = SecurityRoleItems.Where(i => i.Flags.HasFlag(SecurityRoleItemFlags.CanRemoveRole)).ToList();
            foreach (var i in list)
            {
                SecurityRoleItems.Remove(i);
            }
            ValidateSecurityPermissions();
            RaisePropertyChanged(() => ExclusiveSecurityRoleItems);
            ((RelayCommand)RemoveSelectedSecurityRolesCommand).RaiseCanExecuteChanged();
            ((RelayCommand)RemoveAllSecurityRolesCommand).RaiseCanExecuteChanged();
            AppSettings.Default.SecurityRoles.Clear();
            AppSettings.Default.Save();
        }

        private bool CanRemoveAllSecurityRoles()
        {
            return SecurityRoleItems.Any(i => i.IsRemovable);
        }

        public GestureCommand RemoveAllSecurityRolesCommand
        {
            // Bound to Shift+Delete. Plain Delete is taken by the remove-selected command.
            get { return _removeAllSecurityRolesCommand ?? (_removeAllSecurityRolesCommand = new GestureCommand(RemoveAllSecurityRoles, CanRemoveAllSecurityRoles, Key.Delete, ModifierKeys.Shift)); }
        }

        /// <summary>
        /// Keyboard handling for the roles list calls the action methods directly, bypassing the
        /// can-execute checks. Those methods still ask for confirmation where they normally would.
        /// </summary>
        private void SecurityRolesKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                    // Plain Delete with no modifier removes the selected roles.
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        RemoveSelectedSecurityRoles();
                        e.Handled = true;
                        break;
                    }
                    // HasFlag means any combination that includes Shift, such as
                    // Ctrl+Shift+Delete, removes all roles. Ctrl+Delete alone matches neither
                    // branch and stays unhandled.
                    if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                    {
                        RemoveAllSecurityRoles();
                        e.Handled = true;
                    }
                    break;
                case Key.Add:
                    AddSecurityRole();
                    e.Handled = true;
                    break;
            }
        }
        public RelayCommand<KeyEventArgs> SecurityRolesKeyDownCommand
        {
            get { return _securityRolesKeyDownCommand ?? (_securityRolesKeyDownCommand = new RelayCommand<KeyEventArgs>(SecurityRolesKeyDown)); }
        }

        #region Security Roles Empty Space Click

        private void SecurityRolesEmptySpaceClicked()
        {
            // Clicking empty space in the list clears every role selection.
            SecurityRoleItems.ForEach(i => i.IsSelected = false);
        }

        public RelayCommand SecurityRolesEmptySpaceClickedCommand
        {
            get { return _securityRolesEmptySpaceClickedCommand ?? (_securityRolesEmptySpaceClickedCommand = new RelayCommand(SecurityRolesEmptySpaceClicked)); }
        }

        #endregion Security Roles Empty Space Click

        #endregion Security Roles

        #region Security Users

        #region Item Event Handlers

        /// <summary>
        /// Any change in computer selection refreshes the three selection-based commands. It also
        /// makes every item raise its drop data property, so bindings to it are read again.
        /// </summary>
        private void SecurityUserItem_IsSelectedChanged(object sender, EventArgs e)
        {
            ((RelayCommand)SelectAllSecurityUsersCommand).RaiseCanExecuteChanged();
            ((RelayCommand)DeselectAllSecurityUsersCommand).RaiseCanExecuteChanged();
            ((RelayCommand)RemoveSelectedSecurityUsersCommand).RaiseCanExecuteChanged();
            SecurityUserItems.ForEach(i => i.RaiseDropDataProperty());
        }

        #endregion Item Event Handlers

        /// <summary>
        /// Computers are created through here so each one carries the selection handler.
        /// </summary>
        private SecurityUserItem GetSecurityUserItem(SecurityUser user)
        {
            var item = new SecurityUserItem(this, user);
            item.IsSelectedChanged += SecurityUserItem_IsSelectedChanged;
            return item;
        }

        private void AddSecurityUser(String name)
        {
            // Names are stored lower-case, so LabPC is kept as labpc in both the list and
            // settings.
            var user = new SecurityUser(name.ToLower());
            var item = GetSecurityUserItem(user);
            SecurityUserItems.Add(item);
            ((RelayCommand)RemoveSelectedSecurityUsersCommand).RaiseCanExecuteChanged();
            ((RelayCommand)RemoveAllSecurityUsersCommand).RaiseCanExecuteChanged();

            AppSettings.Default.SecurityUsers.Add(user);
            AppSettings.Default.Save();
        }

        private void AddSecurityUser()
        {
            var name = SecurityNameDialog.ShowDialog(Properties.Resources.NewComputer);
            if (String.IsNullOrWhiteSpace(name)) { return; }
            // This machine's own name is refused, compared case-insensitively.
            if (name.ToLower().Equals(Environment.MachineName.ToLower()))
            {
                UniformMessageBox.ShowWarning(Properties.Resources.IdenticalComputerNameToThisWarning);
                return;
            }

            // Names already in the list are refused case-insensitively before anything is added.
            if (SecurityUserItems.FirstOrDefault(i => i.User.Name.ToLower().Equals(name.ToLower())) != null)
            {
                UniformMessageBox.ShowWarning(String.Format(Properties.Resources.IdenticalComputerName, name));
                return;
            }
            AddSecurityUser(name);
        }

        public GestureCommand AddSecurityUserCommand
        {
            get { return _addSecurityUserCommand ?? (_addSecurityUserCommand = new GestureCommand(AddSecurityUser, Key.Add)); }
        }

        #region Select / Deselect All

        private void SelectAllSecurityUsers()
        {
            if (!CanSelectAllSecurityUsers()) { return; }
            // Sets IsSelected on every item; each change fires the selection handler, which
            // refreshes the commands.
            SecurityUserItems.ForEach(i => i.IsSelected = true);
        }

        private bool CanSelectAllSecurityUsers()
        {
            // Enabled while any computer is unselected; an empty list gives false.
            return SecurityUserItems.Any(i => !i.IsSelected);
        }

        public GestureCommand SelectAllSecurityUsersCommand
        {
            get { return _selectAllSecurityUsersCommand ?? (_selectAllSecurityUsersCommand = new GestureCommand(SelectAllSecurityUsers, CanSelectAllSecurityUsers, Key.A, ModifierKeys.Control)); }
        }

        private void DeselectAllSecurityUsers()
        {
            if (!CanDeselectAllSecurityUsers()) { return; }
            SecurityUserItems.ForEach(i => i.IsSelected = false);
        }

        private bool CanDeselectAllSecurityUsers()
        {
            // Enabled while any computer is selected.
            return SecurityUserItems.Any(i => i.IsSelected);
        }

        public GestureCommand DeselectAllSecurityUsersCommand
        {
            // Bound to Ctrl+Shift+A, the reverse of Ctrl+A for select all.
            get { return _deselectAllSecurityUsersCommand ?? (_deselectAllSecurityUsersCommand = new GestureCommand(DeselectAllSecurityUsers, CanDeselectAllSecurityUsers, Key.A, ModifierKeys.Shift | ModifierKeys.Control)); }
        }

        #endregion Select / Deselect All

        public void RemoveSecurityUser(SecurityUserItem item)
        {
            // Only an explicit No cancels.
            if (UniformMessageBox.ShowConfirmation(String.Format(Properties.Resources.RemoveComputerConfirmation, item.User.Name)) == MessageBoxResult.No) { return; }
            SecurityUserItems.Remove(item);
            ((RelayCommand)RemoveSelectedSecurityUsersCommand).RaiseCanExecuteChanged();
            ((RelayCommand)RemoveAllSecurityUsersCommand).RaiseCanExecuteChanged();

            // Matching is case-sensitive. Names added through AddSecurityUser are stored
            // lower-case, so those always match their settings entry.
            SecurityUser user = AppSettings.Default.SecurityUsers.FirstOrDefault(u => u.Name.Equals(item.User.Name));
            if (user == null) { return; }
            AppSettings.Default.SecurityUsers.Remove(user);
            AppSettings.Default.Save();
        }

        #endregion Security Users
    }
}
