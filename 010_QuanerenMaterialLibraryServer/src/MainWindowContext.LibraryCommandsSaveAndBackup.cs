/*
 * Part of the server's main window view model that turns menu and button commands into work for
 * the library manager and runs autosave and scheduled backups. Each public command is created
 * lazily on first read and wraps a private handler. Most handlers show a file dialog or
 * confirmation and then pass an action object to _libraryManager.QueueAction instead of doing the
 * work themselves. Autosave is driven by _saveTimer, whose interval in minutes comes from
 * settings. Backups are triggered by a periodic callback that checks schedule, time window and
 * pending changes. The backup list is rebuilt on a background task that reports each archive back
 * to the dispatcher, and a new rebuild cancels the scan already running.
 */
using JetBrains.Annotations;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.MaterialLibrary.Server.Actions;
using Quaneren.MaterialLibrary.Server.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.SelectFolder;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Server
{
	public partial class MainWindowContext : ObservableObject, ISecurityRightsProvider, IForceClosingApplication
	{
		#region Clients

		/// <summary>
		/// Clears the selection of every client when the left button is pressed on the client grid.
		/// A press with either Ctrl key held, or a press over a row whose client is already
		/// selected, returns early so the current selection is kept.
		/// </summary>
		[UsedImplicitly]
		private void ClientsPreviewMouseDown(MouseButtonEventArgs e)
		{
			if (!(e.Source is DataGrid sender)) return;

			if (e.ChangedButton != MouseButton.Left) return;

			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) return;

			// Maps each client to its generated row. Rows the grid has not generated come back
			// null and are dropped by OfType, so only realized rows are hit-tested.
			if (sender.Items.OfType<NamedPipeClientServerInformation>()
				.Select(i => sender.ItemContainerGenerator.ContainerFromItem(i))
				.OfType<DataGridRow>()
				.Any(i => i.IsMouseOver && i.DataContext is NamedPipeClientServerInformation { IsSelected: true })) return;

			ClientServerInformationCollection.ForEach(i => { i.IsSelected = false; });
		}

		/// <summary>
		/// Gets the command to preview the mouse down in the clients.
		/// </summary>
		/// <value>
		/// The client preview mouse down command.
		/// </value>
		public RelayCommand<MouseButtonEventArgs> ClientsPreviewMouseDownCommand
		{
			get
			{
				// Created on first read and cached in the backing field, so every binding gets the
				// same command instance.
				return _clientsPreviewMouseDownCommand ?? (_clientsPreviewMouseDownCommand =
						   new RelayCommand<MouseButtonEventArgs>(ClientsPreviewMouseDown));
			}
		}

		/// <summary>
		/// Opens the material group manager location.
		/// </summary>
		private static void OpenLibraryLocation()
		{
			// Opens the folder that holds the configured library file by passing the directory
			// path to Process.Start; nothing happens when that folder does not exist.
			var fileInfo = new FileInfo(AppSettings.Default.LibraryLocation);

			if (!Directory.Exists(fileInfo.DirectoryName)) return;

			Process.Start(fileInfo.DirectoryName);
		}

		/// <summary>
		/// Gets the open material group manager location command.
		/// </summary>
		/// <value>
		/// The open material group manager location command.
		/// </value>
		public RelayCommand OpenLibraryLocationCommand
		{
			get { return _openLibraryLocationCommand ?? (_openLibraryLocationCommand = new RelayCommand(OpenLibraryLocation)); }
		}

		/// <summary>
		/// Changes the material group manager location.
		/// </summary>
		private void ChangeLibraryLocation()
		{
			var fileInfo = new FileInfo(AppSettings.Default.LibraryLocation);
			// Starts browsing in the current library's folder, falling back to an empty initial
			// directory when the path has no directory part.
			var dialog = new OpenFileDialog
			{
				Title = Resources.OpenMaterialLibrary,
				Filter = Resources.MaterialLibraryFileFilterHeader + " (*.library)|*.library",
				FilterIndex = 1,
				InitialDirectory = fileInfo.DirectoryName ?? string.Empty
			};

			if (!dialog.ShowDialog().GetValueOrDefault(false)) return;

			//Same location
			if (dialog.FileName.Equals(AppSettings.Default.LibraryLocation)) return;

			// Opening is queued on the library manager rather than done here; choosing the file
			// that is already configured was filtered out just above.
			_libraryManager.QueueAction(new OpenLibraryAction(dialog.FileName, false));
		}

		/// <summary>
		/// Gets the change material group manager location command.
		/// </summary>
		/// <value>
		/// The change material group manager location command.
		/// </value>
		public RelayCommand ChangeLibraryLocationCommand
		{
			get { return _changeLibraryLocationCommand ?? (_changeLibraryLocationCommand = new RelayCommand(ChangeLibraryLocation)); }
		}

		/// <summary>
		/// Imports a material group manager.
		/// </summary>
		private void ImportLibrary()
		{
			// Offers two filters: native .library files first, then .dat and .bak files under the
			// second header. The chosen file must already exist.
			var openFileDialog = new OpenFileDialog
			{
				Title = Resources.ImportLibrary,
				Filter = Resources.MaterialLibraryFileFilterHeader + " (*.library)|*.library|" + Resources.PatternSmith7LibraryFilterHeader + " (*.dat,*.bak)|*.dat;*.bak",
				FilterIndex = 1,
				CheckFileExists = true
			};

			if (!openFileDialog.ShowDialog().GetValueOrDefault(false)) return;

			// The import dialog receives the file together with this process's pipe information,
			// built for the default server pipe name, and the same library manager the other
			// commands queue on.
			MaterialLibraryImportDialog.ShowDialog(Application.Current.MainWindow,
				Application.Current.Dispatcher,
				openFileDialog.FileName,
				NamedPipeClientServerInformation.GetCurrentProcessInformation(null, MaterialLibraryServerApi.DefaultServerPipeName, null, null),
				_libraryManager);
		}

		/// <summary>
		/// Gets the import material group manager command.
		/// </summary>
		/// <value>
		/// The import material group manager command.
		/// </value>
		public RelayCommand ImportLibraryCommand
		{
			get { return _importLibraryCommand ?? (_importLibraryCommand = new RelayCommand(ImportLibrary)); }
		}

		/// <summary>
		/// Moves this material group manager.
		/// </summary>
		private void MoveLibrary()
		{
			var fileInfo = new FileInfo(AppSettings.Default.LibraryLocation);
			// Suggests the default library file name in the current library's folder; the chosen
			// target path goes to MoveLibraryAction.
			var dialog = new SaveFileDialog
			{
				Title = Resources.MoveLibrary,
				Filter = Resources.MaterialLibraryFileFilterHeader + " (*.library)|*.library",
				FilterIndex = 1,
				FileName = Resources.DefaultMaterialLibraryFileName + ".library",
				InitialDirectory = fileInfo.DirectoryName ?? string.Empty
			};

			if (!dialog.ShowDialog().GetValueOrDefault(false)) return;

			_libraryManager.QueueAction(new MoveLibraryAction(dialog.FileName));
		}

		/// <summary>
		/// Gets the move material group manager command.
		/// </summary>
		/// <value>
		/// The move material group manager command.
		/// </value>
		public RelayCommand MoveLibraryCommand
		{
			get { return _moveLibraryCommand ?? (_moveLibraryCommand = new RelayCommand(MoveLibrary)); }
		}

		/// <summary>
		/// Resets the material group manager.
		/// </summary>
		private void ResetLibrary()
		{
			// Only an explicit No cancels; any other result from the confirmation queues the
			// reset.
			if (UniformMessageBox.ShowConfirmation(Resources.ResetLibraryMessage, MessageBoxButton.YesNo, null) == MessageBoxResult.No) return;

			_libraryManager.QueueAction(new ResetLibraryAction());
		}

		/// <summary>
		/// Gets the reset material group manager command.
		/// </summary>
		/// <value>
		/// The reset material group manager command.
		/// </value>
		public RelayCommand ResetLibraryCommand
		{
			get { return _resetLibraryCommand ?? (_resetLibraryCommand = new RelayCommand(ResetLibrary)); }
		}

		/// <summary>
		/// Each optimization command opens the shared optimization dialog with a factory; the
		/// dialog supplies the argument c that the factory passes into the action it builds.
		/// </summary>
		private void OptimizeIntegrity()
		{
			MaterialLibraryOptimizationDialog.ShowDialog(_libraryManager, c => new OptimizeIntegrityAction(c));
		}

		public RelayCommand OptimizeIntegrityCommand
		{
			get { return _optimizeIntegrityCommand ?? (_optimizeIntegrityCommand = new RelayCommand(OptimizeIntegrity)); }
		}

		private void OptimizeMaterialGroups()
		{
			MaterialLibraryOptimizationDialog.ShowDialog(_libraryManager, c => new OptimizeMaterialGroupsAction(c));
		}

		public RelayCommand OptimizeMaterialGroupsCommand
		{
			get { return _optimizeMaterialGroupsCommand ?? (_optimizeMaterialGroupsCommand = new RelayCommand(OptimizeMaterialGroups)); }
		}

		private void OptimizeThumbnails()
		{
			// Thumbnail optimization is refused with a warning while either the texture count or
			// thumbnail count issue indicator is shown.
			if (LibraryTextureCountIssueVisibility == Visibility.Visible || LibraryThumbnailCountIssueVisibility == Visibility.Visible)
			{
				UniformMessageBox.ShowWarning(Resources.GeneratingThumbnailsWarning, MessageBoxButton.OK, null);
				return;
			}

			MaterialLibraryOptimizationDialog.ShowDialog(_libraryManager, c => new OptimizeThumbnailsAction(c));
		}

		public RelayCommand OptimizeThumbnailsCommand
		{
			get { return _optimizeThumbnailsCommand ?? (_optimizeThumbnailsCommand = new RelayCommand(OptimizeThumbnails)); }
		}

		private void OptimizeMaterialColors()
		{
			MaterialLibraryOptimizationDialog.ShowDialog(_libraryManager, c => new OptimizeMaterialColorsAction(c));
		}

		public RelayCommand OptimizeMaterialColorsCommand
		{
			get { return _optimizeMaterialColorsCommand ?? (_optimizeMaterialColorsCommand = new RelayCommand(OptimizeMaterialColors)); }
		}

		/// <summary>
		/// Same dialog flow as the single optimizations, but the factory builds OptimizeAllAction.
		/// </summary>
		private void RunAllOptimizations()
		{
			MaterialLibraryOptimizationDialog.ShowDialog(_libraryManager, c => new OptimizeAllAction(c));
		}

		public RelayCommand RunAllOptimizationsCommand
		{
			get { return _runAllOptimizationsCommand ?? (_runAllOptimizationsCommand = new RelayCommand(RunAllOptimizations)); }
		}

		#endregion


		#region Save

		/// <summary>
		/// Stopping before changing the interval makes the countdown restart from the full idle
		/// duration, which is read from settings as minutes.
		/// </summary>
		private void ResetSaveTimer()
		{
			_saveTimer.Stop();
			_saveTimer.Interval = TimeSpan.FromMinutes(AppSettings.Default.SaveIdleDuration);
			_saveTimer.Start();
		}

		/// <summary>
		/// Runs on each save timer tick and queues a save only when the manager reports unsaved
		/// changes, so idle ticks without edits do nothing.
		/// </summary>
		private void SaveLibraryCallback([NotNull] object sender, [NotNull] EventArgs e)
		{
			if (!_libraryManager.HasChanges) return;

			_libraryManager.QueueAction(new SaveLibraryAction());
		}

		/// <summary>
		/// Yields seven choices: 1, then KeepAliveIntervalInSeconds times 1 through 6. With a value
		/// of 5 the list is 1, 5, 10, 15, 20, 25, 30. ResetSaveTimer treats the selected value as
		/// minutes.
		/// </summary>
		public IEnumerable<int> SaveIdleDurations
		{
			get
			{
				yield return 1;
				foreach (var i in Enumerable.Range(1, 6))
				{
					yield return i * KeepAliveIntervalInSeconds;
				}
			}
		}

		/// <summary>
		/// Setting the value stores it in settings, notifies bindings, then restarts the save timer
		/// so the new interval applies at once.
		/// </summary>
		public int SaveIdleDuration
		{
			get { return AppSettings.Default.SaveIdleDuration; }
			set
			{
				AppSettings.Default.SaveIdleDuration = value;
				RaisePropertyChanged(() => SaveIdleDuration);

				ResetSaveTimer();
			}
		}

		/// <summary>
		/// Backed directly by settings; only this class can set it.
		/// </summary>
		public DateTime LastSaveTime
		{
			get { return AppSettings.Default.LastSaveTime; }
			private set
			{
				AppSettings.Default.LastSaveTime = value;
				RaisePropertyChanged(() => LastSaveTime);
			}
		}

		#endregion


		#region Backup

		/// <summary>
		/// Also raises LastBackupDateString, because that text is derived from this date and has no
		/// setter of its own.
		/// </summary>
		public DateTime LastBackupDate
		{
			get { return _lastBackupDate; }
			set
			{
				Set(() => LastBackupDate, ref _lastBackupDate, value);
				RaisePropertyChanged(() => LastBackupDateString);
			}
		}

		public string LastBackupDateString
		{
			// DateTime.MinValue marks that no backup was found and shows the Never text; any other
			// date is formatted in the current culture.
			get { return LastBackupDate == DateTime.MinValue ? Resources.Never : _lastBackupDate.ToString(CultureInfo.CurrentCulture); }
		}

		/// <summary>
		/// The title embeds the item count, so UpdateLastBackupDate raises it whenever the list may
		/// have changed.
		/// </summary>
		public string BackupsTitle => $"{Resources.Backups} ({BackupCount})";
		public int BackupCount => BackupItemCollection.Count;

		/// <summary>
		/// Changing the schedule also refreshes the visibility of the weekday choices, which only
		/// apply to Weekly.
		/// </summary>
		public BackupSchedule BackupSchedule
		{
			get { return AppSettings.Default.BackupSchedule; }
			set
			{
				AppSettings.Default.BackupSchedule = value;
				RaisePropertyChanged(() => BackupSchedule);
				RaisePropertyChanged(() => BackupScheduleWeeklyVisibility);
			}
		}

		/// <summary>
		/// Changing the maintenance mode refreshes both dependent visibilities.
		/// </summary>
		public BackupMaintenance BackupMaintenance
		{
			get { return AppSettings.Default.BackupMaintenance; }
			set
			{
				AppSettings.Default.BackupMaintenance = value;
				RaisePropertyChanged(() => BackupMaintenance);
				RaisePropertyChanged(() => BackupKeepValueVisibility);
				RaisePropertyChanged(() => BackupAgeOptionVisibility);
			}
		}

		public Visibility BackupScheduleWeeklyVisibility => BackupSchedule == BackupSchedule.Weekly ? Visibility.Visible : Visibility.Collapsed;
		/// <summary>
		/// Uses Hidden instead of Collapsed, so the keep value field keeps its layout space when
		/// DoNotRemove is selected.
		/// </summary>
		public Visibility BackupKeepValueVisibility => AppSettings.Default.BackupMaintenance != BackupMaintenance.DoNotRemove ? Visibility.Visible : Visibility.Hidden;
		public Visibility BackupAgeOptionVisibility => AppSettings.Default.BackupMaintenance == BackupMaintenance.RemoveBasedOnAge ? Visibility.Visible : Visibility.Collapsed;

		public bool IsLocationPopupOpen
		{
			get { return _isLocationPopupOpen; }
			set { Set(() => IsLocationPopupOpen, ref _isLocationPopupOpen, value); }
		}

		/// <summary>
		/// Each tick first refreshes Runtime and the registered client status, then decides whether
		/// an automatic backup is due. None stops here. Weekly converts today's DayOfWeek to
		/// BackupDays by name and stops when that day is not set in BackupDays. Daily passes, and
		/// any other schedule value throws.
		/// </summary>
		private void BackupLibraryCallback(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => Runtime);
			UpdateRegisteredClientsForServerStatus();

			switch (BackupSchedule)
			{
				case BackupSchedule.None:
					return;

				case BackupSchedule.Weekly:
					if (!Enum.TryParse(DateTime.Now.DayOfWeek.ToString(), out BackupDays day)) return;
					if (!AppSettings.Default.BackupDays.HasFlag(day)) return;
					break;

				case BackupSchedule.Daily:
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}

			// A backup is queued only inside the configured start and stop times of day, only when
			// changes are pending, and only once per calendar day. For example, with a backup
			// dated 09:00 today, a tick at 14:00 returns here.
			if (!DateTime.Now.IsBetween(AppSettings.Default.BackupStartTime.TimeOfDay, AppSettings.Default.BackupStopTime.TimeOfDay)) return;
			if (!_hasChangesForBackup) return;
			if (LastBackupDate.Date == DateTime.Now.Date) return;

			// The pending-changes flag is cleared before queueing, so later ticks skip until the
			// flag is set again.
			_hasChangesForBackup = false;

			_libraryManager.QueueAction(new BackupLibraryAction(AppSettings.Default.BackupLocation, false, false));
		}

		/// <summary>
		/// Opens the default backup location.
		/// </summary>
		private static void OpenDefaultBackupLocation()
		{
			// Creates the default backup folder when it is missing, so opening it always has a
			// target.
			if (!Directory.Exists(AppSettings.BackupLocationDefault)) CommonFolderAccess.CreateFolders(AppSettings.BackupLocationDefault);

			Process.Start(AppSettings.BackupLocationDefault);
		}

		/// <summary>
		/// Gets the open default backup location command.
		/// </summary>
		/// <value>
		/// The open default backup location command.
		/// </value>
		public RelayCommand OpenDefaultBackupLocationCommand
		{
			get { return _openDefaultBackupLocationCommand ?? (_openDefaultBackupLocationCommand = new RelayCommand(OpenDefaultBackupLocation)); }
		}

		/// <summary>
		/// Opens the backup location.
		/// </summary>
		private static void OpenBackupLocation()
		{
			// When the configured folder no longer exists, an error is shown and the default
			// folder is opened instead; the setting itself is left unchanged.
			if (!Directory.Exists(AppSettings.Default.BackupLocation))
			{
				UniformMessageBox.ShowError(Resources.BackupLocationNoLongerExists, MessageBoxButton.OK, null);
				Process.Start(AppSettings.BackupLocationDefault);
				return;
			}

			Process.Start(AppSettings.Default.BackupLocation);
		}

		/// <summary>
		/// Gets the open backup location command.
		/// </summary>
		/// <value>
		/// The open backup location command.
		/// </value>
		public RelayCommand OpenBackupLocationCommand
		{
			get { return _openBackupLocationCommand ?? (_openBackupLocationCommand = new RelayCommand(OpenBackupLocation)); }
		}

		/// <summary>
		/// Stores the chosen folder, logs the change, then rescans. The rescan runs in the
		/// background, so UpdateLastBackupDate here sees the just-cleared list; each item added
		/// later calls it again.
		/// </summary>
		private void ChangeBackupLocation()
		{
			var folderSelectDialog = new FolderSelectDialog(Resources.ChooseLocationForBackups);
			if (!folderSelectDialog.ShowDialog(Application.Current.MainWindow)) return;

			AppSettings.Default.BackupLocation = folderSelectDialog.FolderName;
			OperationEventLog.Add(Resources.BackupLocationWasChanged, folderSelectDialog.FolderName, ServerOperationEventIcon.None);

			BuildBackupItemCollection();

			UpdateLastBackupDate();
		}

		/// <summary>
		/// Gets the change backup location command.
		/// </summary>
		/// <value>
		/// The change backup location command.
		/// </value>
		public RelayCommand ChangeBackupLocationCommand
		{
			get { return _changeBackupLocationCommand ?? (_changeBackupLocationCommand = new RelayCommand(ChangeBackupLocation)); }
		}

		/// <summary>
		/// Same as choosing a folder, but takes the default path and closes the location popup.
		/// </summary>
		private void ChangeBackupLocationToDefault()
		{
			AppSettings.Default.BackupLocation = AppSettings.BackupLocationDefault;
			IsLocationPopupOpen = false;

			OperationEventLog.Add(Resources.BackupLocationChangedToDefault, AppSettings.BackupLocationDefault, ServerOperationEventIcon.None);

			BuildBackupItemCollection();

			UpdateLastBackupDate();
		}

		/// <summary>
		/// Gets the change backup location to default command.
		/// </summary>
		/// <value>
		/// The change backup location to default command.
		/// </value>
		public RelayCommand ChangeBackupLocationToDefaultCommand
		{
			get { return _changeBackupLocationToDefaultCommand ?? (_changeBackupLocationToDefaultCommand = new RelayCommand(ChangeBackupLocationToDefault)); }
		}

		/// <summary>
		/// Queues a backup at once, bypassing the schedule, time window and once-per-day checks,
		/// and clears the pending-changes flag like the scheduled path does.
		/// </summary>
		private void BackupNow()
		{
			_hasChangesForBackup = false;
			_libraryManager.QueueAction(new BackupLibraryAction(AppSettings.Default.BackupLocation, false, false));
			IsLocationPopupOpen = false;
		}

		/// <summary>
		/// Gets the backup to this location command.
		/// </summary>
		/// <value>
		/// The backup to this location command.
		/// </value>
		public RelayCommand BackupNowCommand
		{
			get { return _backupNowCommand ?? (_backupNowCommand = new RelayCommand(BackupNow)); }
		}

		/// <summary>
		/// Fetched once from CollectionViewSource and cached, so bindings share the default view of
		/// BackupItemCollection.
		/// </summary>
		public ListCollectionView BackupItemCollectionView
		{
			get
			{
				if (_backupItemCollectionView != null) return _backupItemCollectionView;
				_backupItemCollectionView = (ListCollectionView) CollectionViewSource.GetDefaultView(BackupItemCollection);
				return _backupItemCollectionView;
			}
		}

		/// <summary>
		/// Selection changes re-evaluate the CanExecute state of every selection-dependent backup
		/// command.
		/// </summary>
		private void BackupItem_IsSelectedChanged(object sender, EventArgs e)
		{
			RestoreFromSelectedBackupCommand.RaiseCanExecuteChanged();
			OpenSelectedBackupLocationCommand.RaiseCanExecuteChanged();

			LockSelectedBackupsCommand.RaiseCanExecuteChanged();
			UnlockSelectedBackupsCommand.RaiseCanExecuteChanged();
			DeleteSelectedBackupsCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Writes the lock to the archive through ChangeRemovalState: a locked item is marked not
		/// removable and an unlocked one removable. Then the lock and delete commands are
		/// refreshed.
		/// </summary>
		private void BackupItem_IsLockedChanged(object sender, EventArgs e)
		{
			var backupItem = (BackupItem) sender;

			MaterialLibraryArchiveManager.ChangeRemovalState(backupItem.FileName, !backupItem.IsLocked);

			LockSelectedBackupsCommand.RaiseCanExecuteChanged();
			UnlockSelectedBackupsCommand.RaiseCanExecuteChanged();
			DeleteSelectedBackupsCommand.RaiseCanExecuteChanged();
			DeleteAllBackupsCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Builds an item that reports both its selection and its lock changes to this class. The
		/// item's own IsLocked is kept unless isLocked is true and the item is unlocked; null or
		/// false never unlock it. The default backup location is passed for every file, whichever
		/// folder it came from.
		/// </summary>
		[Pure]
		private BackupItem MakeBackupItem(string fileName, [NotNull] MaterialLibraryInformation libraryInformation, bool? isLocked = default(bool?))
		{
			var backupItem = new BackupItem(fileName, AppSettings.BackupLocationDefault, libraryInformation);
			backupItem.IsSelectedChanged += BackupItem_IsSelectedChanged;
			backupItem.IsLockedChanged += BackupItem_IsLockedChanged;

			if (!backupItem.IsLocked && isLocked.HasValue && isLocked.Value) backupItem.IsLocked = true;

			return backupItem;
		}

		/// <summary>
		/// Queues the action on the application dispatcher without waiting, at Background priority
		/// unless another priority is given.
		/// </summary>
		private static void Dispatch([NotNull] Action action, DispatcherPriority priority = DispatcherPriority.Background)
		{
			Application.Current.Dispatcher.BeginInvoke(action, priority);
		}

		/// <summary>
		/// Runs off the UI thread, and state is the rebuild's cancellation token. Files come from
		/// the default folder, plus the configured folder when it differs and exists.
		/// </summary>
		private void BuildBackupItemsTask(object state)
		{
			var token = (CancellationToken) state;
			var fileNames = Directory.EnumerateFiles(AppSettings.BackupLocationDefault, "*.library").ToList();

			// Include an additional backup location when not equal to the default and it exists.
			if (!AppSettings.Default.BackupLocation.Equals(AppSettings.BackupLocationDefault) && Directory.Exists(AppSettings.Default.BackupLocation))
			{
				var result = Directory.EnumerateFiles(AppSettings.Default.BackupLocation, "*.library").ToList();
				if (result.Count > 0) fileNames.AddRange(result);
			}

			// Files are checked in parallel. A file that is not a valid zip, or that yields no
			// library information, is logged as a failed backup. Valid ones are added to the list.
			// The collection and the event log are touched only inside Dispatch, which runs on the
			// UI thread.
			Parallel.ForEach(fileNames, new ParallelOptions { CancellationToken = token }, f =>
			{
				if (token.IsCancellationRequested) return;
				if (!FileUtilities.TryValidateStandardZip(f, out int _))
				{
					Dispatch(() =>
					{
						OperationEventLog.Add(Resources.FailedToLoadBackup, f, ServerOperationEventIcon.Error);
					});

					return;
				}

				var libraryInformation = MaterialLibraryArchiveManager.GetInformationFromArchive(f);
				if (libraryInformation == null)
				{
					Dispatch(() =>
					{
						OperationEventLog.Add(Resources.FailedToLoadBackup, f, ServerOperationEventIcon.Error);
					});

					return;
				}

				Dispatch(() =>
				{
					BackupItemCollection.Add(MakeBackupItem(f, libraryInformation));
					UpdateLastBackupDate();
				});
			});

			// A cancelled scan stops here, so a superseded rebuild never triggers the initial
			// backup below.
			if (token.IsCancellationRequested) return;

			// Queued after every item add at the same priority, so by the time it runs all found
			// items are already in the list. An empty list with more than one material in the
			// library queues a backup with the second argument set to true.
			Dispatch(() =>
			{
				if (!BackupItemCollection.Any() && _libraryManager.LibraryRoot.TotalMaterialCount > 1)
				{
					_libraryManager.QueueAction(new BackupLibraryAction(AppSettings.Default.BackupLocation, true, false));
				}
			});
		}

		/// <summary>
		/// Detaches lock handlers from the old items before clearing, so they no longer write
		/// removal state. Then it cancels any scan still running and starts a new one. The same
		/// token is passed as the task's state and as its cancellation token.
		/// </summary>
		private void BuildBackupItemCollection()
		{
			BackupItemCollection.ForEach(i => { i.IsLockedChanged -= BackupItem_IsLockedChanged; });
			BackupItemCollection.Clear();

			if (!Directory.Exists(AppSettings.BackupLocationDefault)) Directory.CreateDirectory(AppSettings.BackupLocationDefault);

			_buildBackupCts?.Cancel();
			_buildBackupCts = new CancellationTokenSource();

			Task.Factory.StartNew(BuildBackupItemsTask, _buildBackupCts.Token, _buildBackupCts.Token);
		}

		/// <summary>
		/// Takes the newest CreatedOn among the items; an empty list gives DateTime.MinValue, which
		/// shows as Never. For example, items from the 3rd and the 7th give the 7th.
		/// </summary>
		private void UpdateLastBackupDate()
		{
			RaisePropertyChanged(() => BackupsTitle);

			LastBackupDate = BackupItemCollection.Any()
				? BackupItemCollection.OrderBy(i => i.CreatedOn).Last().CreatedOn
				: DateTime.MinValue;
		}

		/// <summary>
		/// Guards again with CanRestoreFromSelectedBackup, then asks for confirmation with the
		/// backup's creation time in the message before queueing the restore.
		/// </summary>
		private void RestoreFromSelectedBackup()
		{
			if (!CanRestoreFromSelectedBackup()) return;

			var selectedBackup = BackupItemCollection.FirstOrDefault(i => i.IsSelected);
			if (selectedBackup == null) return;

			if (UniformMessageBox.ShowConfirmation(string.Format(Resources.RestoreFromBackupMessage, selectedBackup.CreatedOn), MessageBoxButton.YesNo, null) == MessageBoxResult.No) return;

			_libraryManager.QueueAction(new RestoreFromBackupAction(selectedBackup.FileName));
		}

		private bool CanRestoreFromSelectedBackup()
		{
			// Restore is enabled only when exactly one backup is selected; zero or several
			// selections disable it.
			return BackupItemCollection.Count(i => i.IsSelected) == 1;
		}

		public RelayCommand RestoreFromSelectedBackupCommand
		{
			get { return _restoreFromSelectedBackupCommand ?? (_restoreFromSelectedBackupCommand = new RelayCommand(RestoreFromSelectedBackup, CanRestoreFromSelectedBackup)); }
		}

		/// <summary>
		/// Guards with CanOpenSelectedBackupLocation, then opens the first selected item's folder,
		/// doing nothing when that folder no longer exists.
		/// </summary>
		private void OpenSelectedBackupLocation()
		{
			if (!CanOpenSelectedBackupLocation()) return;

			var selectedBackup = BackupItemCollection.FirstOrDefault(i => i.IsSelected);
			if (selectedBackup == null) return;
			if (!Directory.Exists(selectedBackup.Location)) return;

			// ReSharper disable once PossibleNullReferenceException
			Process.Start(selectedBackup.Location);
		}

		#endregion
	}
}
