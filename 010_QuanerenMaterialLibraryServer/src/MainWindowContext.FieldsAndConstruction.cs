/*
 * Builds the server's main window view model and ties its long-lived parts together at
 * construction. Four capped event logs are created first, because the library manager and the
 * security setup write to them as soon as they start. The library manager then loads its archive
 * and starts, two dispatcher timers drive periodic saving and backup, and the security roles,
 * users and permissions are rebuilt from AppSettings. Last come pipe-based server discovery and
 * the remote control pipe. Cleanup stops the timers, unhooks the library manager and server
 * collection manager and shuts them down, keeps the backup sort order and saves the settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Core.Nesting.MaterialLibrary.Data;
using Quaneren.MaterialLibrary.Server.Composition;
using Quaneren.MaterialLibrary.Server.Data;
using Quaneren.MaterialLibrary.Server.Properties;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core.Command;

namespace Quaneren.MaterialLibrary.Server {
	public partial class MainWindowContext : ObservableObject, ISecurityRightsProvider, IForceClosingApplication {
		#region - Constants -

		/// <summary>
		/// Capacity passed to each of the four event logs created in the constructor.
		/// </summary>
		private const int MaximumEventCount = 100;
		/// <summary>
		/// Converted with TimeSpan.FromSeconds and passed to the ServerCollectionManager as its
		/// keep-alive interval, here 10 seconds.
		/// </summary>
		private const int KeepAliveIntervalInSeconds = 10;
		/// <summary>
		/// Passed as the second TimeSpan to the ServerCollectionManager, giving a 5 second limit.
		/// </summary>
		private const int LimitSpawnTimeoutInSeconds = 5;

		#endregion

		#region - Fields -

		private readonly ServerCollectionManager _serverCollectionManager;
		/// <summary>
		/// Maps each connected pipe to its client API object, so work can be looked up by the pipe
		/// it arrived on.
		/// </summary>
		private readonly Dictionary<NamedPipeBase, MaterialLibraryClientApi> _clientApi = new Dictionary<NamedPipeBase, MaterialLibraryClientApi>();
		private readonly MaterialLibraryManager _libraryManager;
		/// <summary>
		/// Workspaces keyed by string; the selection data in the next dictionary uses the same kind
		/// of key.
		/// </summary>
		private readonly Dictionary<string, Workspace> _workspaces = new Dictionary<string, Workspace>();
		private readonly Dictionary<string, SelectWorkspaceData> _selectedWorkspaces = new Dictionary<string, SelectWorkspaceData>();
		private readonly List<NamedPipeBase> _serverStatusUpdateClients = new List<NamedPipeBase>();
		/// <summary>
		/// Fires SaveLibraryCallback every AppSettings.Default.SaveIdleDuration minutes on the UI
		/// dispatcher.
		/// </summary>
		private readonly DispatcherTimer _saveTimer;
		/// <summary>
		/// Fires BackupLibraryCallback once a minute on the UI dispatcher.
		/// </summary>
		private readonly DispatcherTimer _backupTimer;
		private bool _isFirstShowWindow = true;
		private bool _hasChangesForBackup;
		private bool _isDetectingNetworkComputers;
		private int _detectionProgressCounter;
		private double _detectionProgressPercentage;
		private readonly RemoteControlPipe _remoteControlPipe;
		private CancellationTokenSource _buildBackupCts;
		private int _libraryTextureCount;
		private int _libraryThumbnailCount;
		private RelayCommand _contentRenderedCommand;
		private RelayCommand _showWindowCommand;
		private RelayCommand _hideWindowCommand;
		private int _selectedTabIndex;
		private RelayCommand<EventLogType> _saveEventLogCommand;
		private RelayCommand<EventLogType> _clearEventLogCommand;
		private RelayCommand<NamedPipeClientServerInformation> _viewClientApiCommand;
		private RelayCommand<NamedPipeClientServerInformation> _disconnectClientCommand;
		private RelayCommand _disconnectAllClientsCommand;
		private string _messageForClients;
		private RelayCommand _sendMessageToClientsCommand;
		private RelayCommand<KeyEventArgs> _keyDownOnMessageForClientsCommand;
		private RelayCommand<MouseButtonEventArgs> _clientsPreviewMouseDownCommand;
		private RelayCommand _openLibraryLocationCommand;
		private RelayCommand _changeLibraryLocationCommand;
		private RelayCommand _importLibraryCommand;
		private RelayCommand _moveLibraryCommand;
		private RelayCommand _resetLibraryCommand;
		private RelayCommand _optimizeIntegrityCommand;
		private RelayCommand _optimizeMaterialGroupsCommand;
		private RelayCommand _optimizeThumbnailsCommand;
		private RelayCommand _optimizeMaterialColorsCommand;
		private RelayCommand _runAllOptimizationsCommand;
		private DateTime _lastBackupDate;
		private bool _isLocationPopupOpen;
		private RelayCommand _openDefaultBackupLocationCommand;
		private RelayCommand _openBackupLocationCommand;
		private RelayCommand _changeBackupLocationCommand;
		private RelayCommand _changeBackupLocationToDefaultCommand;
		private RelayCommand _backupNowCommand;
		private ListCollectionView _backupItemCollectionView;
		private RelayCommand _restoreFromSelectedBackupCommand;
		private RelayCommand _openSelectedBackupLocationCommand;
		private RelayCommand _lockSelectedBackupsCommand;
		private RelayCommand _unlockSelectedBackupsCommand;
		private RelayCommand _deleteSelectedBackupsCommand;
		private RelayCommand _deleteAllBackupsCommand;
		private GestureCommand _addSecurityRoleCommand;
		private GestureCommand _removeSelectedSecurityRolesCommand;
		private GestureCommand _removeAllSecurityRolesCommand;
		private RelayCommand<KeyEventArgs> _securityRolesKeyDownCommand;
		private RelayCommand _securityRolesEmptySpaceClickedCommand;
		private GestureCommand _addSecurityUserCommand;
		private GestureCommand _selectAllSecurityUsersCommand;
		private GestureCommand _deselectAllSecurityUsersCommand;
		private GestureCommand _removeSelectedSecurityUsersCommand;
		private GestureCommand _removeAllSecurityUsersCommand;
		private RelayCommand<KeyEventArgs> _securityUsersKeyDownCommand;
		private RelayCommand _securityUsersEmptySpaceClickedCommand;
		private RelayCommand _detectNetworkComputersCommand;
		private RelayCommand<DragEventArgs> _dropOnPermissionsCommand;
		private GestureCommand _removeSelectedSecurityPermissionsCommand;
		private GestureCommand _removeAllSecurityPermissionsCommand;
		private RelayCommand<KeyEventArgs> _securityPermissionsKeyDownCommand;
		private RelayCommand _launchEditorCommand;
		private RelayCommand _exitCommand;

		#endregion

		#region - Properties -

		public ObservableCollection<BackupItem> BackupItemCollection { get; } = new ObservableCollection<BackupItem>();

		/// <summary>
		/// Reads the setting on every get and caches nothing, so it reflects the current
		/// AppSettings value.
		/// </summary>
		public string LibraryLocation {
			get { return AppSettings.Default.LibraryLocation; }
		}

		/// <summary>
		/// Set once at the start of the constructor and read-only afterwards, so it records when
		/// this context was built.
		/// </summary>
		public DateTime StartedOn { get; }

		#endregion

		#region - Constructors -

		public MainWindowContext() {
			// Taken before any other setup, so the time excludes archive loading and pipe startup.
			StartedOn = DateTime.Now;
			
			// Each log shares EventLog_CountChanged, so one handler reacts to count changes from
			// all four logs.
			LibraryChangeEventLog = new MaterialLibraryChangeEventLog(MaximumEventCount);
			LibraryChangeEventLog.CountChanged += EventLog_CountChanged;

			OperationEventLog = new ServerOperationEventLog(MaximumEventCount);
			OperationEventLog.CountChanged += EventLog_CountChanged;

			// The pipe event log and the pipe error log are built with the same capacity and
			// differ only in their boolean argument.
			PipeEventLog = new NamedPipeEventLog(MaximumEventCount, true);
			PipeEventLog.CountChanged += EventLog_CountChanged;

			PipeErrorEventLog = new NamedPipeEventLog(MaximumEventCount, false);
			PipeErrorEventLog.CountChanged += EventLog_CountChanged;

			// Pipe events with the Warning icon are also sent to PipeErrorEventLog, which then
			// gathers pipe problems in one place.
			PipeEventLog.Redirect(PipeErrorEventLog, i => i.Icon == NamedPipeEventIcon.Warning);
			// A second redirect does the same for Error icons. Together with the line above,
			// warnings and errors both reach the error log.
			PipeEventLog.Redirect(PipeErrorEventLog, i => i.Icon == NamedPipeEventIcon.Error);

			//Initialize the manager object
			_libraryManager = new MaterialLibraryManager(Application.Current.Dispatcher, this, this.OperationEventLog);
			// The archive is loaded with the operation log before any event handler is attached
			// and before Start, so problems found while loading go to that log.
			_libraryManager.LoadArchive(this.OperationEventLog);
			// Every handler is attached before Start at the end of this block, so events raised
			// while the manager starts are not missed.
			_libraryManager.RestartRequired += _libraryManager_RestartRequired;
			_libraryManager.GroupAdded += _libraryManager_GroupAdded;
			_libraryManager.GroupRenamed += _libraryManager_GroupRenamed;
			_libraryManager.GroupRemoved += _libraryManager_GroupRemoved;
			_libraryManager.GroupMoved += _libraryManager_GroupMoved;
			_libraryManager.GroupMovedInDirection += _libraryManager_GroupMovedInDirection;
			_libraryManager.GroupMovedToRoot += _libraryManager_GroupMovedToRoot;
			_libraryManager.DefaultGroupChanged += _libraryManager_DefaultGroupChanged;
			_libraryManager.MaterialAdded += _libraryManager_MaterialAdded;
			_libraryManager.MaterialsAdded += _libraryManager_MaterialsAdded;
			_libraryManager.MaterialsRemoved += _libraryManager_MaterialsRemoved;
			_libraryManager.MaterialUpdated += _libraryManager_MaterialUpdated;
			_libraryManager.MaterialsMoved += _libraryManager_MaterialsMoved;
			_libraryManager.MaterialTextureUpdated += _libraryManager_MaterialTextureUpdated;
			_libraryManager.MaterialsAddedFromWorkspace += _libraryManager_MaterialsAddedFromWorkspace;
			_libraryManager.RequestResolvingMaterialLibraryConflict += _libraryManager_RequestResolvingMaterialLibraryConflict;
			_libraryManager.AddMaterialGroupToWorkspaceRequested += _libraryManager_AddMaterialGroupToWorkspaceRequested;
			_libraryManager.TextureAndThumbnailCountQueried += _libraryManager_TextureAndThumbnailCountQueried;
			_libraryManager.LibraryLocationChanged += _libraryManager_LibraryLocationChanged;
			_libraryManager.LibraryImported += _libraryManager_LibraryImported;
			_libraryManager.LibraryImportFailed += _libraryManager_LibraryImportFailed;
			_libraryManager.LibrarySaved += _libraryManager_LibrarySaved;
			_libraryManager.LibraryReset += _libraryManager_LibraryReset;
			_libraryManager.LibraryBackedUp += _libraryManager_LibraryBackedUp;
			_libraryManager.LibraryRestoredFromBackup += _libraryManager_LibraryRestoredFromBackup;
			_libraryManager.IntegrityOptimized += _libraryManager_IntegrityOptimized;
			_libraryManager.MaterialGroupsOptimized += _libraryManager_MaterialGroupsOptimized;
			_libraryManager.MaterialColorsOptimized += _libraryManager_MaterialColorsOptimized;
			_libraryManager.ThumbnailsOptimized += _libraryManager_ThumbnailsOptimized;
			_libraryManager.OptimizeAllCompleted += _libraryManager_OptimizeAllCompleted;
			// Start runs only after the archive has loaded and every handler is attached.
			_libraryManager.Start();
			// The counts arrive through the TextureAndThumbnailCountQueried handler attached
			// above, which is why the query comes after subscription.
			_libraryManager.QueryTextureAndThumbnailCounts();

			//Hook up the timers
			_saveTimer = new DispatcherTimer(TimeSpan.FromMinutes(AppSettings.Default.SaveIdleDuration), DispatcherPriority.Normal, SaveLibraryCallback, Application.Current.Dispatcher);
			// This DispatcherTimer overload starts the timer straight away, so both timers are
			// running from the end of construction without an explicit Start call.
			_backupTimer = new DispatcherTimer(TimeSpan.FromMinutes(1), DispatcherPriority.Normal, BackupLibraryCallback, Application.Current.Dispatcher);

			//Populate SecurityRoles
			BuildBackupItemCollection();
			// Three built-in roles come first. Everyone can be edited but not dragged.
			// Administrator has SecurityRights.All and can be dragged but not edited. User can be
			// both edited and dragged. Roles taken from settings are added after them with every
			// flag.
			SecurityRoleItems = new ObservableCollection<SecurityRoleItem>(new List<SecurityRoleItem> {
				new SecurityRoleItem(this, new SecurityRole(Resources.Everyone, AppSettings.Default.SecurityRightsForEveryone), SecurityRoleItemFlags.CanEditRole),
				new SecurityRoleItem(this, new SecurityRole(Resources.Administrator, SecurityRights.All), SecurityRoleItemFlags.CanDragRole),
				new SecurityRoleItem(this, new SecurityRole(Resources.User, AppSettings.Default.SecurityRightsForUser), SecurityRoleItemFlags.CanEditRole | SecurityRoleItemFlags.CanDragRole)
			});
			// The roles must be complete before the permissions loop below, because each
			// permission is matched to a role here by name.
			foreach (var role in AppSettings.Default.SecurityRoles) {
				this.SecurityRoleItems.Add(GetSecurityRoleItem(role, SecurityRoleItemFlags.All));
			}

			//Populate SecurityUsers
			this.SecurityUserItems = new SecurityUserItemCollection(AppSettings.Default.SecurityUsers.Select(GetSecurityUserItem));

			//Populate SecurityPermissions
			SecurityPermissionItems = new ObservableCollection<SecurityPermissionItem>();
			// The loop walks a copied list, because it may remove entries from
			// AppSettings.Default.SecurityPermissions while iterating. Removing from the
			// collection it was enumerating would invalidate the enumerator.
			foreach (var permission in AppSettings.Default.SecurityPermissions.ToList()) {
				// The name is compared with string.Equals, which is ordinal and case-sensitive. If
				// two roles share a name, the first in the list wins. For example, a built-in role
				// and a settings role with the same name resolve to the built-in one.
				var role = this.SecurityRoleItems.FirstOrDefault(i => i.Role.Name.Equals(permission.RoleName));
				// A permission that names an unknown role is dropped from the settings and logged
				// as a warning rather than shown. Because of this, the settings saved in Cleanup
				// no longer contain it.
				if (role == null) {
					AppSettings.Default.SecurityPermissions.Remove(permission);
					this.OperationEventLog.Add(Resources.SecurityRoleNoLongerExists, permission.ToString(), ServerOperationEventIcon.Warning);
				} else {
					SecurityPermissionItems.Add(new SecurityPermissionItem(this, permission.UserName, role));
				}
			}

			//Setup service registration
			AppSettings.Default.DiscoveryDescriptionChanged += AppSettings_DiscoveryDescriptionChanged;
			// The manager uses the server pipe names, a 10 second keep-alive and a 5 second spawn
			// timeout, and it dispatches on the UI thread.
			_serverCollectionManager = new ServerCollectionManager(Application.Current.Dispatcher, MaterialLibraryServerApi.ServerPipeNames, true, TimeSpan.FromSeconds(KeepAliveIntervalInSeconds), true, TimeSpan.FromSeconds(LimitSpawnTimeoutInSeconds));
			// As with the library manager, its handlers are attached before Start so the first
			// registrations and reported events are received.
			_serverCollectionManager.EventReported += ServerCollectionManager_EventReported;
			_serverCollectionManager.ServerRegistered += ServerCollectionManager_ServerRegistered;
			_serverCollectionManager.ServerUnregistered += ServerCollectionManager_ServerUnregistered;
			_serverCollectionManager.TerminateHostProcess += ServerCollectionManager_TerminateHostProcess;
			_serverCollectionManager.HostProcessRestartBeginning += ServerCollectionManager_HostProcessRestartBeginning;
			_serverCollectionManager.HostProcessRestartEnding += ServerCollectionManager_HostProcessRestartEnding;
			// The description is set before Start so the server is announced with the current
			// settings value from the beginning.
			_serverCollectionManager.Description = AppSettings.Default.DiscoveryDescription;
			_serverCollectionManager.Start();

			// The pipe name comes from ApplicationContainer. Save and reload requests that arrive
			// on this pipe reach the two handlers attached below.
			_remoteControlPipe = new RemoteControlPipe(ApplicationContainer.RemoteControlPipeName);
			_remoteControlPipe.SaveEnvironmentRequested += _remoteControlPipe_SaveEnvironmentRequested;
			_remoteControlPipe.ReloadEnvironmentRequested += _remoteControlPipe_ReloadEnvironmentRequested;
		}

		#endregion

		#region - Methods - 

		/// <summary>
		/// Tears down in roughly the reverse order of construction: timers first, then the library
		/// manager, the server collection manager, the log handlers, and finally the settings.
		/// </summary>
		public override void Cleanup() {
			//Forcefully kill the timers
			_saveTimer.Stop();
			// Both timers are stopped before anything else, so a save or backup callback cannot
			// run while the managers are being shut down.
			_backupTimer.Stop();

			// LastSaveTime is set to now only while the manager still reports unsaved changes, and
			// this happens before the manager is stopped and cleaned up.
			if (_libraryManager.HasChanges) {
				LastSaveTime = DateTime.Now;
			}

			//Tear down everything
			_libraryManager.RestartRequired -= _libraryManager_RestartRequired;
			_libraryManager.GroupAdded -= _libraryManager_GroupAdded;
			_libraryManager.GroupRenamed -= _libraryManager_GroupRenamed;
			_libraryManager.GroupRemoved -= _libraryManager_GroupRemoved;
			_libraryManager.GroupMoved -= _libraryManager_GroupMoved;
			_libraryManager.GroupMovedInDirection -= _libraryManager_GroupMovedInDirection;
			_libraryManager.GroupMovedToRoot -= _libraryManager_GroupMovedToRoot;
			_libraryManager.DefaultGroupChanged -= _libraryManager_DefaultGroupChanged;
			_libraryManager.MaterialAdded -= _libraryManager_MaterialAdded;
			_libraryManager.MaterialsRemoved -= _libraryManager_MaterialsRemoved;
			_libraryManager.MaterialUpdated -= _libraryManager_MaterialUpdated;
			_libraryManager.MaterialsAdded -= _libraryManager_MaterialsAdded;
			_libraryManager.MaterialsMoved -= _libraryManager_MaterialsMoved;
			_libraryManager.MaterialTextureUpdated -= _libraryManager_MaterialTextureUpdated;
			_libraryManager.MaterialsAddedFromWorkspace -= _libraryManager_MaterialsAddedFromWorkspace;
			_libraryManager.RequestResolvingMaterialLibraryConflict -= _libraryManager_RequestResolvingMaterialLibraryConflict;
			_libraryManager.AddMaterialGroupToWorkspaceRequested -= _libraryManager_AddMaterialGroupToWorkspaceRequested;
			_libraryManager.TextureAndThumbnailCountQueried -= _libraryManager_TextureAndThumbnailCountQueried;
			_libraryManager.LibraryLocationChanged -= _libraryManager_LibraryLocationChanged;
			_libraryManager.LibraryImported -= _libraryManager_LibraryImported;
			_libraryManager.LibraryImportFailed -= _libraryManager_LibraryImportFailed;
			_libraryManager.LibrarySaved -= _libraryManager_LibrarySaved;
			_libraryManager.LibraryReset -= _libraryManager_LibraryReset;
			_libraryManager.LibraryBackedUp -= _libraryManager_LibraryBackedUp;
			_libraryManager.LibraryRestoredFromBackup -= _libraryManager_LibraryRestoredFromBackup;
			_libraryManager.IntegrityOptimized -= _libraryManager_IntegrityOptimized;
			_libraryManager.MaterialGroupsOptimized -= _libraryManager_MaterialGroupsOptimized;
			_libraryManager.MaterialColorsOptimized -= _libraryManager_MaterialColorsOptimized;
			_libraryManager.ThumbnailsOptimized -= _libraryManager_ThumbnailsOptimized;
			_libraryManager.OptimizeAllCompleted -= _libraryManager_OptimizeAllCompleted;
			// Stop is called before Cleanup for the library manager, and the server collection
			// manager follows the same order below.
			_libraryManager.Stop();
			_libraryManager.Cleanup();

			//Published event
			_serverCollectionManager.EventReported -= ServerCollectionManager_EventReported;

			//Service registration
			_serverCollectionManager.TerminateHostProcess -= ServerCollectionManager_TerminateHostProcess;
			// The remaining server collection manager handlers are detached before Stop, just as
			// the library manager's were.
			_serverCollectionManager.ServerRegistered -= ServerCollectionManager_ServerRegistered;
			_serverCollectionManager.ServerUnregistered -= ServerCollectionManager_ServerUnregistered;
			_serverCollectionManager.HostProcessRestartBeginning -= ServerCollectionManager_HostProcessRestartBeginning;
			_serverCollectionManager.HostProcessRestartEnding -= ServerCollectionManager_HostProcessRestartEnding;
			_serverCollectionManager.Stop();
			_serverCollectionManager.Cleanup();

			//Unhook events
			LibraryChangeEventLog.CountChanged -= EventLog_CountChanged;
			OperationEventLog.CountChanged -= EventLog_CountChanged;
			PipeEventLog.CountChanged -= EventLog_CountChanged;
			PipeErrorEventLog.CountChanged -= EventLog_CountChanged;

			//Save back sorting options
			if (BackupItemCollectionView.SortDescriptions.Any()) {
				var sorting = BackupItemCollectionView.SortDescriptions[0];
				AppSettings.Default.BackupSortingName = sorting.PropertyName;
				AppSettings.Default.BackupSortingDirection = sorting.Direction;
			}

			//Unhook settings/etc
			AppSettings.Default.DiscoveryDescriptionChanged -= AppSettings_DiscoveryDescriptionChanged;
			// Saves the settings after the sort order and any permission removals made at
			// construction have been applied to AppSettings.
			AppSettings.Default.Save();

			// The base cleanup runs last, after every local handler and resource has been
			// released.
			base.Cleanup();
		}

		#endregion
	}
}
