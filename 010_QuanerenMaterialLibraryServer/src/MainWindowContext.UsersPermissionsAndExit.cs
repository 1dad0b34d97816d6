/*
 * Manages the server window's security lists, editor launch and shutdown. Users (computer names)
 * and user-to-role permissions are edited through commands, key handlers and drag-and-drop, and
 * each edit is applied both to the bound item collections and to AppSettings.Default, which is
 * then saved. Permission changes are pushed to the matching entries in
 * ClientServerInformationCollection, so connected clients take the new role at once. Network
 * detection starts an asynchronous ARP lookup whose per-name callback drives a progress percentage
 * and adds new computer names. The rest starts the editor launcher, exits after disconnecting all
 * servers, and answers save and reload requests raised by the remote-control pipe.
 */
using Quaneren.Common.UI.MaterialLibrary;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.MaterialLibrary.Server.Data;
using Quaneren.MaterialLibrary.Server.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Command;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Clipboard = System.Windows.Clipboard;

namespace Quaneren.MaterialLibrary.Server
{
    public partial class MainWindowContext : ObservableObject, ISecurityRightsProvider, IForceClosingApplication
    {
        #region SecurityUsers

        /// <summary>
        /// Removes the checked users after a Yes/No confirmation. ToList takes a snapshot of the
        /// selection, so removing from SecurityUserItems inside the loop does not break the
        /// enumeration.
        /// </summary>
        private void RemoveSelectedSecurityUsers()
        {
            if (UniformMessageBox.ShowConfirmation(Resources.RemoveSelectedComputersConfirmation, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            foreach (var item in SecurityUserItems.Where(i => i.IsSelected).ToList())
            {
                SecurityUserItems.Remove(item);

                // The settings entry is matched by exact, case-sensitive name. A UI item with no
                // matching settings entry is only dropped from the list.
                var user = AppSettings.Default.SecurityUsers.FirstOrDefault(u => u.Name.Equals(item.User.Name));
                if (user != null)
                {
                    AppSettings.Default.SecurityUsers.Remove(user);
                }
            }

            // Both remove commands are enabled based on the list contents, so they are re-queried
            // after the change. Settings are saved once, after all removals.
            RemoveSelectedSecurityUsersCommand.RaiseCanExecuteChanged();
            RemoveAllSecurityUsersCommand.RaiseCanExecuteChanged();
            AppSettings.Default.Save();
        }

        private bool CanRemoveSelectedSecurityUsers()
        {
            return SecurityUserItems.Any(i => i.IsSelected);
        }

        /// <summary>
        /// Created on first access and cached afterwards. It is bound to Delete with no modifier,
        /// and the Shift+Delete variant removes everything.
        /// </summary>
        public GestureCommand RemoveSelectedSecurityUsersCommand
        {
            get
            {
                return _removeSelectedSecurityUsersCommand ??
                       (_removeSelectedSecurityUsersCommand = new GestureCommand(RemoveSelectedSecurityUsers, CanRemoveSelectedSecurityUsers, Key.Delete, ModifierKeys.None));
            }
        }

        /// <summary>
        /// Clears the whole user list and its settings collection after confirmation. Existing
        /// permission entries for these users are left as they are.
        /// </summary>
        private void RemoveAllSecurityUsers()
        {
            if (UniformMessageBox.ShowConfirmation(Resources.RemoveAllComputersConfirmation, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            SecurityUserItems.Clear();
            RemoveSelectedSecurityUsersCommand.RaiseCanExecuteChanged();
            RemoveAllSecurityUsersCommand.RaiseCanExecuteChanged();
            AppSettings.Default.SecurityUsers.Clear();
            AppSettings.Default.Save();
        }

        private bool CanRemoveAllSecurityUsers()
        {
            return SecurityUserItems.Any();
        }

        public GestureCommand RemoveAllSecurityUsersCommand
        {
            get
            {
                return _removeAllSecurityUsersCommand ??
                       (_removeAllSecurityUsersCommand = new GestureCommand(RemoveAllSecurityUsers, CanRemoveAllSecurityUsers, Key.Delete, ModifierKeys.Shift));
            }
        }

        /// <summary>
        /// Key handler for the user list: Ctrl+Shift+A deselects all, the numeric-keypad plus adds
        /// a user, Delete removes the selected users and Shift+Delete removes them all. Setting
        /// Handled stops the key from being processed further once an action has run.
        /// </summary>
        private void SecurityUsersKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // HasFlag is used, so Ctrl+Shift+Alt+A also matches.
                case Key.A when Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift):
                    DeselectAllSecurityUsers();
                    e.Handled = true;
                    break;

                case Key.Add:
                    AddSecurityUser();
                    e.Handled = true;
                    break;
                              
                case Key.Delete:
                    switch (Keyboard.Modifiers)
                    {
                        // The exact None test runs first. The Shift test uses HasFlag, so
                        // Ctrl+Shift+Delete also clears all, while Ctrl+Delete alone matches
                        // neither case and stays unhandled.
                        case var _ when Keyboard.Modifiers == ModifierKeys.None:
                            RemoveSelectedSecurityUsers();
                            e.Handled = true;
                            break;

                        case var _ when Keyboard.Modifiers.HasFlag(ModifierKeys.Shift):
                            RemoveAllSecurityUsers();
                            e.Handled = true;
                            break;
                    }

                    break;
            }
        }

        public RelayCommand<KeyEventArgs> SecurityUsersKeyDownCommand
        {
            get
            {
                return _securityUsersKeyDownCommand ?? (_securityUsersKeyDownCommand = new RelayCommand<KeyEventArgs>(SecurityUsersKeyDown));
            }
        }

        private void SecurityUsersEmptySpaceClicked()
        {
            DeselectAllSecurityUsers();
        }

        public RelayCommand SecurityUsersEmptySpaceClickedCommand
        {
            get
            {
                return _securityUsersEmptySpaceClickedCommand ??
                       (_securityUsersEmptySpaceClickedCommand = new RelayCommand(SecurityUsersEmptySpaceClicked));
            }
        }

        private void NetworkComputerCallback(ComputerNamesFromArpResult result)
        {
            // Counts every callback, including skipped or empty names, so the bar reaches 100 only
            // once all TotalNames results have arrived. When it does, detection state is reset so
            // the command can run again, and that final result is still considered for adding.
            // Example: with 40 names, the 20th callback gives 50.
            _detectionProgressPercentage = (double)(++_detectionProgressCounter) / result.TotalNames * 100;
            if (_detectionProgressPercentage >= 100)
            {
                _detectionProgressCounter = 0;
                _detectionProgressPercentage = 0;
                _isDetectingNetworkComputers = false;
                RaisePropertyChanged(() => SecurityUsersHeader);
                DetectNetworkComputersCommand.RaiseCanExecuteChanged();
            }

            // Raised on every callback, so anything bound to SecurityUsersHeader is re-read after
            // each counter change, not only on completion.
            RaisePropertyChanged(() => SecurityUsersHeader);

            // Skips blank names, names already listed (compared in lowercase against ShortName)
            // and this machine's own name. New names are added in lowercase. The blank test looks
            // at Name, while the comparisons and the added value use ShortName.
            if (string.IsNullOrWhiteSpace(result.Name)
                || SecurityUserItems.Any(i => i.User.Name.ToLower().Equals(result.ShortName.ToLower()))
                || result.ShortName.ToLower().Equals(Environment.MachineName.ToLower()))
            {
                return;
            }

            AddSecurityUser(result.ShortName.ToLower());
        }

        /// <summary>
        /// The guard repeats CanExecute so that a direct call cannot start a second scan. The flag
        /// set here disables the command until the last callback clears it in
        /// NetworkComputerCallback. The counter is reset so a previous run cannot skew the
        /// percentages.
        /// </summary>
        private void DetectNetworkComputers()
        {
            if (!CanDetectNetworkComputers())
            {
                return;
            }

            _isDetectingNetworkComputers = true;
            _detectionProgressCounter = 0;
            _detectionProgressPercentage = 0;
            RaisePropertyChanged(() => SecurityUsersHeader);
            DetectNetworkComputersCommand.RaiseCanExecuteChanged();
            // Passing CancellationToken.None means this scan cannot be cancelled from here; it
            // ends only when all results have arrived.
            NetworkUtilities.GetComputerNamesFromArpAsync(CancellationToken.None, NetworkComputerCallback);
        }

        private bool CanDetectNetworkComputers()
        {
            return !_isDetectingNetworkComputers;
        }

        public RelayCommand DetectNetworkComputersCommand
        {
            get
            {
                return _detectNetworkComputersCommand ??
                     (_detectNetworkComputersCommand = new RelayCommand(DetectNetworkComputers, CanDetectNetworkComputers));
            }
        }

        #endregion

        #region SecurityPermissions

        /// <summary>
        /// Carries no state; only its reference identity can set it apart from other objects, and
        /// it is shared by every instance because it is static.
        /// </summary>
        public static readonly object RoleAndUserDragGroup = new object();

        /// <summary>
        /// Matches connections by computer name without regard to case, so every connection from
        /// that computer gets the role. ToList takes a snapshot before the assignments.
        /// </summary>
        private void UpdateRoleOnConnectedClient(string computerName, string roleName)
        {
            foreach (var connection in ClientServerInformationCollection.Where(i => i.ComputerName.ToLower().Equals(computerName.ToLower())).ToList())
            {
                connection.RoleName = roleName;
            }
        }

        /// <summary>
        /// Adds or updates the user's permission in both the visible list and the settings,
        /// matching by exact user name. An entry that already has the same role name is left
        /// untouched. Settings are saved on every call, and connected clients are then updated.
        /// </summary>
        public void AddSecurityPermission(SecurityUserItem userItem, SecurityRoleItem roleItem)
        {
            var item = SecurityPermissionItems.FirstOrDefault(i => i.UserName.Equals(userItem.User.Name));

            if (item == null)
            {
                SecurityPermissionItems.Add(new SecurityPermissionItem(this, userItem.User.Name, roleItem));
            }
            else if (!item.RoleItem.Role.Name.Equals(roleItem.Role.Name))
            {
                item.RoleItem = roleItem;
            }

            var permission = AppSettings.Default.SecurityPermissions.FirstOrDefault(p => p.UserName.Equals(userItem.User.Name));
            if (permission == null)
            {
                AppSettings.Default.SecurityPermissions.Add(new SecurityPermission(userItem.User.Name, roleItem.Role.Name));
            }
            else if (!permission.RoleName.Equals(roleItem.Role.Name))
            {
                permission.RoleName = roleItem.Role.Name;
            }

            AppSettings.Default.Save();
            UpdateRoleOnConnectedClient(userItem.Name, roleItem.Role.Name);
            RemoveSelectedSecurityPermissionsCommand.RaiseCanExecuteChanged();
            RemoveAllSecurityPermissionsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Updates only the settings entry, adding one if none exists; SecurityPermissionItems is
        /// not touched. Passing isSaving false lets a caller apply several changes and save once
        /// afterwards.
        /// </summary>
        public void ChangeRoleOnPermission(string userName, string roleName, bool isSaving = true)
        {
            var permission = AppSettings.Default.SecurityPermissions.FirstOrDefault(i => i.UserName.Equals(userName));
            if (permission != null)
            {
                permission.RoleName = roleName;
            }
            else
            {
                AppSettings.Default.SecurityPermissions.Add(new SecurityPermission(userName, roleName));
            }

            if (isSaving)
            {
                AppSettings.Default.Save();
            }

            UpdateRoleOnConnectedClient(userName, roleName);
        }

        /// <summary>
        /// Settings are saved once after the loop. Any change to the stored permissions must come
        /// from the RoleItem setter, since this method writes none itself.
        /// </summary>
        public void ChangeSelectedPermissionsToRole(SecurityRoleItem roleItem)
        {
            var items = SecurityPermissionItems.Where(i => i.IsSelected).ToList();
            if (items.Count == 0)
            {
                return;
            }

            foreach (var item in items)
            {
                item.RoleItem = roleItem;
            }

            AppSettings.Default.Save();
        }

        /// <summary>
        /// Requires a role named Resources.User to exist; without it the drop does nothing, even
        /// when a role was dropped. A dropped role is granted to all selected users, and a dropped
        /// user or user collection gets the User role.
        /// </summary>
        private void DropOnPermissions(DragEventArgs e)
        {
            var userRole = SecurityRoleItems.FirstOrDefault(r => r.Role.Name.Equals(Resources.User));

            if (userRole == null)
            {
                return;
            }

            // Example: dropping a role while three users are selected calls AddSecurityPermission
            // three times, which saves the settings three times. The user checks below are
            // independent of this one, so data carrying both formats runs both branches.
            if (e.Data.GetData(typeof(SecurityRoleItem)) is SecurityRoleItem roleItem)
            {
                foreach (var userItem in SecurityUserItems.Where(i => i.IsSelected))
                {
                    AddSecurityPermission(userItem, roleItem);
                }
            }

            if (e.Data.GetData(typeof(SecurityUserItem)) is SecurityUserItem userItem2)
            {
                AddSecurityPermission(userItem2, userRole);
            }
            else if (e.Data.GetData(typeof(SecurityUserItemCollection)) is SecurityUserItemCollection userItemCollection)
            {
                foreach (var item in userItemCollection)
                {
                    AddSecurityPermission(item, userRole);
                }
            }
        }

        public RelayCommand<DragEventArgs> DropOnPermissionsCommand
        {
            get
            {
                return _dropOnPermissionsCommand ??
                       (_dropOnPermissionsCommand = new RelayCommand<DragEventArgs>(DropOnPermissions));
            }
        }

        /// <summary>
        /// The selection is gathered before the confirmation, so an empty selection returns
        /// silently without showing a dialog.
        /// </summary>
        private void RemoveSelectedSecurityPermissions()
        {
            var items = SecurityPermissionItems.Where(i => i.IsSelected).ToList();
            if (items.Count == 0)
            {
                return;
            }

            if (UniformMessageBox.ShowConfirmation(Resources.RemoveSelectedPermissionsConfirmation, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            foreach (var item in items)
            {
                SecurityPermissionItems.Remove(item);

                var permission = AppSettings.Default.SecurityPermissions.FirstOrDefault(p => p.UserName.Equals(item.UserName));
                if (permission != null)
                {
                    AppSettings.Default.SecurityPermissions.Remove(permission);
                }

                // After removal, a connected client falls back to Administrator if its name equals
                // this machine's name (ignoring case), otherwise to Everyone. Example: removing
                // the entry for this machine's own name restores Administrator on its local
                // connection.
                var roleName = item.UserName.ToLower().Equals(Environment.MachineName.ToLower()) ? Resources.Administrator : Resources.Everyone;
                UpdateRoleOnConnectedClient(item.UserName, roleName);
            }

            AppSettings.Default.Save();
            RemoveSelectedSecurityPermissionsCommand.RaiseCanExecuteChanged();
            RemoveAllSecurityPermissionsCommand.RaiseCanExecuteChanged();
        }

        private bool CanRemoveSelectedSecurityPermissions()
        {
            return SecurityPermissionItems.Any(i => i.IsSelected);
        }

        public GestureCommand RemoveSelectedSecurityPermissionsCommand
        {
            get
            {
                return _removeSelectedSecurityPermissionsCommand ??
                       (_removeSelectedSecurityPermissionsCommand = new GestureCommand(RemoveSelectedSecurityPermissions,
                           CanRemoveSelectedSecurityPermissions, Key.Delete, ModifierKeys.None));
            }
        }

        private void RemoveAllSecurityPermissions()
        {
            // The guard repeats CanExecute because SecurityPermissionsKeyDown calls this method
            // directly, which would otherwise show the confirmation for an empty list.
            if (!CanRemoveAllSecurityPermissions())
            {
                return;
            }

            if (UniformMessageBox.ShowConfirmation(Resources.ClearAllPermissionsConfirmation, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            SecurityPermissionItems.Clear();
            AppSettings.Default.SecurityPermissions.Clear();
            AppSettings.Default.Save();

            // Every connection is reset, not only those that had a permission. The local case is
            // decided here by IsLocalConnection rather than by the name comparison used in the
            // selective removal.
            foreach (var connection in ClientServerInformationCollection)
            {
                connection.RoleName = connection.IsLocalConnection ? Resources.Administrator : Resources.Everyone;
            }

            RemoveSelectedSecurityPermissionsCommand.RaiseCanExecuteChanged();
            RemoveAllSecurityPermissionsCommand.RaiseCanExecuteChanged();
        }

        private bool CanRemoveAllSecurityPermissions()
        {
            return SecurityPermissionItems.Any();
        }

        public GestureCommand RemoveAllSecurityPermissionsCommand
        {
            get
            {
                return _removeAllSecurityPermissionsCommand ??
                       (_removeAllSecurityPermissionsCommand = new GestureCommand(RemoveAllSecurityPermissions, CanRemoveAllSecurityPermissions, Key.Delete, ModifierKeys.Shift));
            }
        }

        /// <summary>
        /// Only Delete is handled here, with the same modifier rules as the user list: none removes
        /// the selected permissions, and any combination including Shift clears all of them.
        /// </summary>
        private void SecurityPermissionsKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                    switch (Keyboard.Modifiers)
                    {
                        case var _ when Keyboard.Modifiers == ModifierKeys.None:
                            RemoveSelectedSecurityPermissions();
                            e.Handled = true;
                            break;

                        case var _ when Keyboard.Modifiers.HasFlag(ModifierKeys.Shift):
                            RemoveAllSecurityPermissions();
                            e.Handled = true;
                            break;
                    }

                    break;
            }
        }

        public RelayCommand<KeyEventArgs> SecurityPermissionsKeyDownCommand
        {
            get
            {
                return _securityPermissionsKeyDownCommand ?? (_securityPermissionsKeyDownCommand =
                           new RelayCommand<KeyEventArgs>(SecurityPermissionsKeyDown));
            }
        }

        #endregion

        #region SharedAppState

        /// <summary>
        /// Copies the setting into the server collection manager each time the settings event
        /// fires, so the two stay in sync.
        /// </summary>
        private void AppSettings_DiscoveryDescriptionChanged(object sender, EventArgs e)
        {
            _serverCollectionManager.Description = AppSettings.Default.DiscoveryDescription;
        }

        #endregion

        #region

        /// <summary>
        /// Builds the command line from the current theme, UI culture, length units, digit count
        /// and machine name, then starts the launcher executable from the application's base
        /// directory. With UseShellExecute false, FileName is run directly as an executable path.
        /// The launched process is not awaited.
        /// </summary>
        private static void LaunchEditor()
        {
            var arguments = MaterialLibraryCommandLineHelper.CreateCommandLineArguments(UniformThemeManager.GetCurrentTheme().Name,
                AppSettings.Default.UiCulture, AppSettings.Default.LengthUnits, AppSettings.Default.LengthUnitsDigitCount,
                Environment.MachineName);

            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Core.Constants.MaterialLibraryLauncherExe),
                Arguments = arguments,
                UseShellExecute = false
            };
            var process = new Process { StartInfo = startInfo };
            process.Start();
        }

        public RelayCommand LaunchEditorCommand
        {
            get { return _launchEditorCommand ?? (_launchEditorCommand = new RelayCommand(LaunchEditor)); }
        }

        #endregion

        #region Exit and Cancel Close

        public event EventHandler RequestExit;

        /// <summary>
        /// The order matters: servers are disconnected first, then IsShuttingDown is set and
        /// IsClosingCanceled is re-raised before RequestExit fires, so a subscriber closing the
        /// window sees closing as no longer canceled.
        /// </summary>
        private void DisconnectAllAndExit()
        {
            _serverCollectionManager.DisconnectAll();
            IsShuttingDown = true;
            RaisePropertyChanged(() => IsClosingCanceled);
            RequestExit?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A warning is shown only while servers exist. With none, or after a Yes, the method
        /// disconnects and exits.
        /// </summary>
        private void Exit()
        {
            if (_serverCollectionManager.Servers.Any() && UniformMessageBox.ShowWarning(Resources.ShutdownServerConfirmation, MessageBoxButton.YesNo) == MessageBoxResult.No)
            {
                return;
            }

            DisconnectAllAndExit();
        }
        
        public RelayCommand ExitCommand
        {
            get { return _exitCommand ?? (_exitCommand = new RelayCommand(Exit)); }
        }

        /// <summary>
        /// Setting this raises no notification for IsClosingCanceled by itself;
        /// DisconnectAllAndExit raises it explicitly.
        /// </summary>
        public bool IsShuttingDown { get; set; }

        public bool IsClosingCanceled => !IsShuttingDown;

        #endregion

        #region RemoteControl Events

        /// <summary>
        /// IsSuccess becomes true only after Save returns. Any exception is swallowed, leaving
        /// IsSuccess at whatever value the sender gave it.
        /// </summary>
        private static void _remoteControlPipe_SaveEnvironmentRequested(object sender, SaveEnvironmentEventArgs e)
        {
            try
            {
                AppSettings.Default.Save();
                e.IsSuccess = true;
            }
#pragma warning disable S2486
            catch (Exception)
#pragma warning restore S2486
            {
            }
        }

        private void _remoteControlPipe_ReloadEnvironmentRequested(object sender, EventArgs e)
        {
            try
            {
                // The old library location is saved before Reload so that a change can be detected
                // and undone.
                var libraryLocation = AppSettings.Default.LibraryLocation;

                AppSettings.Default.Reload();

                // An ordinal comparison is used, so a change in letter case alone counts as a new
                // location.
                if (string.CompareOrdinal(libraryLocation, AppSettings.Default.LibraryLocation) != 0)
                {
                    if (!File.Exists(AppSettings.Default.LibraryLocation))
                    {
                        // A reloaded path that does not exist is replaced in memory with the
                        // previous one; this is not saved, and no property change is raised.
                        AppSettings.Default.LibraryLocation = libraryLocation;
                        return;
                    }

                    // Opening the library is queued, not done here, so it runs in the library
                    // manager's order of actions.
                    _libraryManager.QueueAction(new OpenLibraryAction(AppSettings.Default.LibraryLocation, isTemporary: false));
                }

                // Raised after a successful reload, whether or not the library location changed.
                // Any exception in the reload path is swallowed with no notification.
                RaisePropertyChanged();
            }
#pragma warning disable S2486
            catch (Exception)
#pragma warning restore S2486
            {
            }
        }
        #endregion
    }
}
