/*
 * Handles the library manager's events for the server window and the commands it offers for
 * connected clients. After most library changes the handlers refresh the bound library summary,
 * write to the operation log, set the shared _hasChangesForBackup flag or LastSaveTime, and tell
 * every connected client to reload. Replies to the client that asked for an operation go to it
 * through its pipe API, or to a local message box when the request came from this server's own
 * pipe. Refreshing the summary asks the library manager for texture and thumbnail counts, and the
 * TextureAndThumbnailCountQueried handler then passes the updated server status to registered
 * clients. Backups are added to BackupItemCollection and then pruned according to the maintenance
 * setting.
 */
using Quaneren.Core;

namespace Quaneren.MaterialLibrary.Server
{
	using Actions;
	using Core.IO;
	using Core.Nesting.MaterialLibrary;
	using Core.Nesting.MaterialLibrary.Data;
	using Events;
	using GalaSoft.MvvmLight.CommandWpf;
	using Presentation.Core;
	using Properties;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Input;

	public partial class MainWindowContext : ObservableObject, 
		ISecurityRightsProvider, IForceClosingApplication
	{
		#region Workspace Management

		/// <summary>
		/// Resolves the source pipe, its client API and the qualified workspace key in turn; if any
		/// of them is missing, the request ends with nothing sent or logged.
		/// </summary>
		private void _libraryManager_AddMaterialGroupToWorkspaceRequested(
			object sender, AddMaterialGroupToWorkspaceEventArgs e)
		{
			var pipe = GetWorkspaceSourcePipe(@e.Action.Pipe, @e.Action.Data.PipeName, @e.Action.Data.WorkspaceId);
			if (pipe == null) return;

			var api = GetClientApi(pipe);
			if (api == null) return;

			// Workspaces are keyed by pipe name plus workspace id, but the client API call below
			// is passed only the bare WorkspaceId.
			var workspaceId = GetFullWorkspaceId(@e.Action.Data.PipeName, @e.Action.Data.WorkspaceId);
			if (!this._workspaces.ContainsKey(workspaceId)) return;

			// Skips each template identical to one already in the workspace; the templates after it
			// are still sent. Templates that only share a MaterialId but differ are sent too, one
			// per call.
			foreach (var template in e.Templates)
			{
				// Only the first workspace template with the same MaterialId is compared, and
				// Equals decides whether the two are identical beyond that id.
				var match = this._workspaces[workspaceId].Templates.FirstOrDefault(
					t => t.MaterialId.Equals(template.MaterialId));
				if (match != null && match.Equals(template))
				{
					PipeEventLog.Add(@e.Action.Pipe.PipeName, Resources.IdenticalMaterialTemplateInWorkspace,
						icon: NamedPipeEventIcon.Normal);
					continue;
				}
				// Each template is wrapped in its own one-item read-only list, so the client gets
				// one call per template sent.
				api.ReadTemplatesAddedToWorkspace(e.Action.Data.WorkspaceId,
					new [] {template}.ToList().AsReadOnly());
			}
		}

		#endregion	// Workspace Management

		#region Libraries and Backups

		/// <summary>
		/// Ends the chain that RaiseLibraryInformationProperties starts: it stores the reported
		/// counts, then pushes the refreshed server status to registered clients.
		/// </summary>
		private void _libraryManager_TextureAndThumbnailCountQueried(object sender, Actions.TextureAndThumbnailCountQueriedEventArgs e)
		{
			LibraryTextureCount = e.TextureCount;
			LibraryThumbnailCount = e.ThumbnailCount;
			UpdateRegisteredClientsForServerStatus();
		}

		/// <summary>
		/// Raises change notifications for the summary properties. The texture and thumbnail counts
		/// are not raised here; they are requested from the manager and set when its count event
		/// arrives.
		/// </summary>
		private void RaiseLibraryInformationProperties()
		{
			RaisePropertyChanged(() => LibraryLocation);
			RaisePropertyChanged(() => LibrarySizeKb);
			RaisePropertyChanged(() => LibraryGroupCount);
			RaisePropertyChanged(() => LibraryMaterialCount);
			RaisePropertyChanged(() => BackupsTitle);
			RaisePropertyChanged(() => BackupCount);

			_libraryManager.QueryTextureAndThumbnailCounts();
		}

		/// <summary>
		/// Clients whose server has no registered client API are skipped without a log entry, and
		/// each reload that is sent is logged as a transmit event on that pipe.
		/// </summary>
		private void ReloadLibraryOnAllClients()
		{
			_serverCollectionManager.ForEach(s =>
			{
				if (!_clientApi.ContainsKey(s)) return;
				_clientApi[s].ReloadLibrary();
				PipeEventLog.Add(s.PipeName, "ReloadLibrary", null, NamedPipeEventDirection.Transmit);
			});
		}

		/// <summary>
		/// IsReloadingClients marks a different library being opened, where clients must reload;
		/// otherwise only the location change is logged.
		/// </summary>
		private void _libraryManager_LibraryLocationChanged(object sender, LibraryLocationChangedEventArgs e)
		{
			RaiseLibraryInformationProperties();
			if (e.IsReloadingClients)
			{
				ReloadLibraryOnAllClients();
				OperationEventLog.Add(Resources.AnotherLibraryOpened, e.Location);
			}
			else OperationEventLog.Add(Resources.LibraryLocationChanged);
		}

		/// <summary>
		/// Routes a message by requester: for this server's own pipe names it shows a local box and
		/// returns null; for a pipe that is gone it logs a warning and returns null; otherwise it
		/// sends the message and returns the client API so the caller can chain calls.
		/// </summary>
		private MaterialLibraryClientApi ShowMessage(
			NamedPipeClientServerInformation information, string message, MessageType messageType)
		{
			if (MaterialLibraryServerApi.ServerPipeNames.Any(n => n.Equals(information.ApplicationPipeName)))
			{
				switch (messageType)
				{
					case MessageType.Normal:
					case MessageType.Confirmation:
						UniformMessageBox.ShowInformation(message);
						break;
					case MessageType.Warning:
						UniformMessageBox.ShowWarning(message);
						break;
					case MessageType.Error:
						UniformMessageBox.ShowError(message);
						break;
					default:
						// An undefined message type throws only on the local branch, because the
						// remote branch does not use messageType.
						throw new ArgumentOutOfRangeException(nameof(messageType), messageType, null);
				}
			}
			else if (!this._serverCollectionManager.Servers.ContainsKey(information.ApplicationPipeName))
			{
				PipeEventLog.Add(information.ApplicationPipeName,
					Resources.PipeNoLongerAvailable, icon: NamedPipeEventIcon.Warning);
			}
			else
			{
				var server = this._serverCollectionManager.Servers[information.ApplicationPipeName];
				var api = GetClientApi(server);
				if (api == null) return null;
				// A remote client always gets the message as Normal with the Confirmation caption,
				// whatever messageType was passed.
				api.ReadMessage(message, Resources.Confirmation, MessageType.Normal);
				return api;
			}
			return null;
		}

		#region Import

		private void _libraryManager_LibraryImported(object sender, LibraryImportedEventArgs e)
		{
			// The notification source is optional; when present it is closed before any result is
			// reported.
			e.NotificationSource?.Close();
			var isSelf = MaterialLibraryServerApi.ServerPipeNames.Any(
				n => n.Equals(e.ClientServerInformation.ApplicationPipeName));

			// With zero changes there is no backup flag, no optimization and no reload; only the
			// requester hears about it.
			if (0 == e.ChangeCount)
			{
				if (isSelf)
				{
					UniformMessageBox.ShowInformation(Resources.NoChangesMadeDuringImport);
					return;
				}
				if (!this._serverCollectionManager.Servers.ContainsKey(e.ClientServerInformation.ApplicationPipeName))
				{
					PipeEventLog.Add(e.ClientServerInformation.ApplicationPipeName,
						Resources.PipeNoLongerAvailable, icon: NamedPipeEventIcon.Warning);
					return;
				}
				var server = this._serverCollectionManager.Servers[e.ClientServerInformation.ApplicationPipeName];
				var api = GetClientApi(server);
				// GetClientApi may return null, in which case both calls are skipped.
				api?.ReadMessage(Resources.NoChangesMadeDuringImport,
					Resources.Confirmation, MessageType.Normal);
				api?.ReadImportFinished();
				return;
			}

			// From here on the import changed the library, so it is flagged for backup and the
			// summary is refreshed.
			_hasChangesForBackup = true;
			RaiseLibraryInformationProperties();
			// A local import runs integrity optimization directly; a remote one queues an
			// OptimizeIntegrityAction on the library manager and then answers the requester.
			if (isSelf) OptimizeIntegrity();
			else
			{
				_libraryManager.QueueAction(new OptimizeIntegrityAction(null));
				if (!this._serverCollectionManager.Servers.ContainsKey(e.ClientServerInformation.ApplicationPipeName))
				{
					PipeEventLog.Add(e.ClientServerInformation.ApplicationPipeName,
						Resources.PipeNoLongerAvailable, icon: NamedPipeEventIcon.Warning);
				}
				else
				{
					var server = this._serverCollectionManager.Servers[e.ClientServerInformation.ApplicationPipeName];
					var api = GetClientApi(server);
					api?.ReadMessage(Resources.SuccessfullyImportedLibrary,
						Resources.Confirmation, MessageType.Normal);
					api?.ReadImportFinished();
				}
			}

			// Every client first receives the change event tagged with the requester's
			// information, then is told to reload.
			NotifyAllClients("ReadChangeEvents",
				new ChangeEventCollectionData(e.ClientServerInformation, new [] {e.ChangeEvent}));
			ReloadLibraryOnAllClients();
		}

		private void _libraryManager_LibraryImportFailed(object sender, LibraryImportFailedEventArgs e)
		{
			// A remote requester's import dialog stays open until it is told the import ended.
			ShowMessage(e.ClientServerInformation, e.Exception.Message, MessageType.Error)?.ReadImportFinished();
		}

		#endregion

		#region Save, Backup, Restore, and Export

		private void _libraryManager_LibrarySaved(object sender, LibrarySavedEventArgs e)
		{
			// A save stamps LastSaveTime and sets the same backup flag that imports and
			// optimizations set.
			LastSaveTime = DateTime.Now;
			RaiseLibraryInformationProperties();
			OperationEventLog.Add(Resources.LibraryWasSaved);
			_hasChangesForBackup = true;
		}

		private void _libraryManager_LibraryReset(object sender, EventArgs e)
		{
			RaiseLibraryInformationProperties();
			OperationEventLog.Add(Resources.LibraryResetToDefault);
			ReloadLibraryOnAllClients();
		}

		/// <summary>
		/// Locked backups are left alone. The item leaves the collection whether or not the file
		/// delete succeeded; a failed delete is only logged.
		/// </summary>
		private void RemoveBackup(BackupItem item)
		{
			if (item.IsLocked) return;

			try
			{
				File.Delete(item.FileName);
				OperationEventLog.Add(string.Format(
					Resources.DeletedOldBackup, item.FileName));
			}
			catch (Exception e)
			{
				OperationEventLog.Add(string.Format(Resources
					.ExceptionDeletingOldBackup, item.FileName),
					e.Message, icon: ServerOperationEventIcon.Error);
			}
			BackupItemCollection.Remove(item);
		}

		/// <summary>
		/// Example: 12 backups with a keep value of 10 gives removeCount 2, so the two oldest
		/// unlocked backups go. If fewer than that are unlocked, Take returns fewer and the count
		/// stays above the limit.
		/// </summary>
		private void CleanupBackupsBasedOnCount()
		{
			var removeCount = BackupItemCollection.Count -
				AppSettings.Default.BackupKeepValue;
			if (removeCount <= 0) return;

			var itemsToRemove = BackupItemCollection.Where(i => !i.IsLocked)
				.OrderBy(i => i.CreatedOn).Take(removeCount).ToList();

			foreach (var item in itemsToRemove)
			{
				RemoveBackup(item);
			}
		}

		/// <summary>
		/// Age is counted in whole days, or in whole weeks by truncating Days/7. With a keep value
		/// of 2 weeks, a 20-day-old backup gives 2 and is kept, while a 21-day-old one gives 3 and
		/// is removed, because only values strictly above the limit go.
		/// </summary>
		private void CleanupBackupsBasedOnAge()
		{
			var itemsToRemove = BackupItemCollection.Select(item => new {
				item, span = DateTime.Now - item.CreatedOn})
				.Select(a => new {a, 
					value = AppSettings.Default.BackupAgeOption == BackupAgeOption.Weeks
						? a.span.Days / 7 : a.span.Days})
				.Where(a => a.value > AppSettings.Default.BackupKeepValue &&
					!a.a.item.IsLocked).Select(a => a.a.item).ToList();

			foreach (var item in itemsToRemove)
			{
				RemoveBackup(item);
			}
		}

		private void CleanupBackups()
		{
			// The maintenance setting picks the pruning rule; a value outside the three listed
			// cases throws.
			switch (AppSettings.Default.BackupMaintenance)
			{
				case BackupMaintenance.RemoveBasedOnAge:
					CleanupBackupsBasedOnAge();
					break;
				case BackupMaintenance.RemoveBasedOnCount:
					CleanupBackupsBasedOnCount();
					break;
				case BackupMaintenance.DoNotRemove:
					// Do nothing.
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private void _libraryManager_LibraryBackedUp(object sender, LibraryBackedUpEventArgs e)
		{
			// Both timestamps are set before the exception check, so a failed backup still updates
			// them.
			LastSaveTime = DateTime.Now;
			LastBackupDate = DateTime.Now;
			RaiseLibraryInformationProperties();

			if (e.Exception != null)
			{
				OperationEventLog.Add(e.Exception.Message, icon: 
					ServerOperationEventIcon.Error);
				return;
			}

			var info = MaterialLibraryArchiveManager.GetInformationFromArchive(e.FileName);
			// When the archive information cannot be read, the backup is not listed and the
			// cleanup below does not run.
			if (info == null)
			{
				OperationEventLog.Add(Resources.LibraryBackedUpWithoutDetails, 
					icon: ServerOperationEventIcon.Warning);
				return;
			}
			var item = MakeBackupItem(e.FileName, info, e.IsLocked);
			BackupItemCollection.Add(item);
			
			OperationEventLog.Add(Resources.LibraryBackedUp, item.ToString());
			// Cleanup runs after the new item is added, so it counts toward the count limit; as
			// the newest, it is last in line for removal by count.
			CleanupBackups();

			// A backup taken before the host process ends finishes recording and pruning first,
			// then disconnects everything and exits.
			if (e.IsTerminatingHostProcess)
			{
				DisconnectAllAndExit();
			}
		}

		private void _libraryManager_LibraryRestoredFromBackup(object sender, EventArgs e)
		{
			LastSaveTime = DateTime.Now;
			RaiseLibraryInformationProperties();
			ReloadLibraryOnAllClients();
			OperationEventLog.Add(Resources.LibraryRestoredFromBackup);
			UniformMessageBox.ShowInformation(Resources.LibrarySuccessfullyRestored);
		}

		#endregion	// Save, Backup, Restore, and Export

		#region Optimize

		private void _libraryManager_IntegrityOptimized(object sender, IntegrityOptimizationReportEventArgs e)
		{
			RaiseLibraryInformationProperties();
			OperationEventLog.Add(e.Report.IsCompleted
				? Resources.LibraryWasOptimized : Resources.LibraryOptimizeCanceled,
				e.Report.ToString());
			// The flag and save time depend only on HasChanges, so a canceled run that still
			// changed data sets them too.
			if (e.Report.HasChanges)
			{
				_hasChangesForBackup = true;
				LastSaveTime = DateTime.Now;
			}
		}

		private void _libraryManager_MaterialGroupsOptimized(object sender, EmptyGroupsRemovedEventArgs e)
		{
			if (!e.Report.HasChanges)
			{
				UniformMessageBox.ShowInformation(Resources.NoEmptyGroupsWereFound);
				return;
			}

			// Removed group names are joined one per line for both the log detail and the message
			// box.
			var groups = e.Report.GroupsRemoved.Aggregate((p1, p2) => p1 + "\n" + p2);
			RaiseLibraryInformationProperties();
			ReloadLibraryOnAllClients();
			OperationEventLog.Add(string.Format(Resources.EmptyGroupsWereRemoved,
				e.Report.GroupsRemoved.Count), groups);
			UniformMessageBox.ShowInformation(string.Format(Resources.TheFollowingEmptyGroupsRemoved, groups));
		}

		private void _libraryManager_MaterialColorsOptimized(object sender, ColorOptimizationReportEventArgs e)
		{
			OperationEventLog.Add(e.Report.IsCompleted
				? $"{Resources.ColorsMatchPredominantTextureColors} {e.Report}." 
				: Resources.CanceledOptimizingMaterialColors);
			// The result is logged either way, but clients reload only when colors actually
			// changed.
			if (!e.Report.HasChanges) return;

			RaiseLibraryInformationProperties();
			ReloadLibraryOnAllClients();
			LastSaveTime = DateTime.Now;
			_hasChangesForBackup = true;
		}

		private void _libraryManager_ThumbnailsOptimized(object sender, ThumbnailsOptimizedEventArgs e)
		{
			OperationEventLog.Add(e.Report.IsCompleted
				? Resources.AllThumbnailImagesGenerated
				: Resources.CanceledGeneratingThumbnailImages);
			// Unlike the color handler, this reloads clients and flags a backup even when
			// generation was canceled.
			RaiseLibraryInformationProperties();
			ReloadLibraryOnAllClients();
			_hasChangesForBackup = true;
		}

		/// <summary>
		/// A canceled run skips the summary box and the save time, but clients still reload and the
		/// backup flag is still set.
		/// </summary>
		private void _libraryManager_OptimizeAllCompleted(object sender, OptimizeAllCompletedEventArgs e)
		{
			if (e.IsCanceled)
			{
				OperationEventLog.Add(Resources.CanceledRunningOptimizationRoutines);
			}
			else
			{
				var resultsBuilder = new System.Text.StringBuilder();
				resultsBuilder.AppendLine(e.IntegrityReport.ToString());
				resultsBuilder.AppendLine(e.GroupReport.ToString());
				resultsBuilder.AppendLine(e.ThumbnailReport.ToString());
				resultsBuilder.AppendLine(e.ColorReport.ToString());

				UniformMessageBox.ShowInformation(resultsBuilder.ToString());
				OperationEventLog.Add(
					Resources.FinishedRunningOptimizationRoutines, resultsBuilder.ToString());
				LastSaveTime = DateTime.Now;
			}

			RaiseLibraryInformationProperties();
			ReloadLibraryOnAllClients();
			_hasChangesForBackup = true;
		}

		#endregion	// Optimize

		/// <summary>
		/// Looks up the server by pipe name, then the client API by server; each miss shows its own
		/// error. The API method names are shown one per line.
		/// </summary>
		private void ViewClientApi(NamedPipeClientServerInformation info)
		{
			NamedPipeServer server;
			if (!this._serverCollectionManager.Servers.TryGetValue(
				info.ApplicationPipeName, out server))
			{
				UniformMessageBox.ShowError(Resources.ClientInformationNotAvailable);
				return;
			}
			
			MaterialLibraryClientApi api;
			if (!this._clientApi.TryGetValue(server, out api))
			{
				UniformMessageBox.ShowError(Resources.ClientApiNotAssociatedToServerPipe);
				return;
			}

			UniformMessageBox.ShowInformation(
				api.SupportedApiMethods.Aggregate((s1, s2) => s1 + "\n" + s2));
		}

		/// <summary>
		/// Commands are created on first access and cached in their backing fields, so bindings
		/// share one instance.
		/// </summary>
		public RelayCommand<NamedPipeClientServerInformation> ViewClientApiCommand =>
			this._viewClientApiCommand ?? (this._viewClientApiCommand =
				new RelayCommand<NamedPipeClientServerInformation>(ViewClientApi));

		private void DisconnectClient(NamedPipeClientServerInformation info)
		{
			NamedPipeServer server;
			if (!this._serverCollectionManager.Servers.TryGetValue(
				info.ApplicationPipeName, out server))
			{
				UniformMessageBox.ShowError(Resources.ClientInformationNotAvailable);
				return;
			}

			server.Disconnect(true);
			// The disconnect is logged under the client's computer name, not its pipe name.
			OperationEventLog.Add(string.Format(
				Resources.ClientWasDisconnected, info.ComputerName));
		}

		public RelayCommand<NamedPipeClientServerInformation> DisconnectClientCommand =>
			this._disconnectClientCommand ?? (this._disconnectClientCommand =
				new RelayCommand<NamedPipeClientServerInformation>(DisconnectClient));

		private void DisconnectAllClients()
		{
			// The count is read before the loop, so the log gives the number of servers present
			// when the command ran.
			var count = this._serverCollectionManager.Servers.Count;
			foreach (var server in this._serverCollectionManager.Servers)
			{
				server.Value.Disconnect(true);
			}
			OperationEventLog.Add(string.Format(
				Resources.DisconnectedAllClients, count));
		}

		public RelayCommand DisconnectAllClientsCommand =>
			this._disconnectAllClientsCommand ?? (this._disconnectAllClientsCommand =
				new RelayCommand(DisconnectAllClients));

		/// <summary>
		/// Describes the messaging target: no selection means all clients, which matches the
		/// fallback in SendMessageToClients.
		/// </summary>
		public string ClientsForMessaging
		{
			get
			{
				var selected = ClientServerInformationCollection.Where(i => i.IsSelected).ToList();
				switch (selected.Count)
				{
					case 0:		return Resources.All;
					case 1:		return selected[0].ComputerName;
					default:	return Resources.Selected;
				}
			}
		}

		public string MessageForClients
		{
			get { return _messageForClients; }
			set
			{
				Set(() => MessageForClients, ref _messageForClients, value);
				// Re-evaluates CanExecute on each edit, so sending is enabled only while the text
				// is not blank or whitespace.
				this.SendMessageToClientsCommand.RaiseCanExecuteChanged();
			}
		}

		private void SendMessageToClients()
		{
			// The guard is repeated here because the Return key path calls this method directly,
			// bypassing the command's CanExecute.
			if (!CanSendMessageToClients()) return;
			var servers = this._serverCollectionManager.Servers
				.Where(p => p.Value.ClientServerInformation.IsSelected).Select(p => p.Value).ToList();
			// With no client selected, the message goes to every connected server pipe.
			if (servers.Count == 0)
			{
				servers = this._serverCollectionManager.Servers.Select(i => i.Value).ToList();
			}
			foreach (var server in servers)
			{
				var api = GetClientApi(server);
				api?.ReadMessage(this._messageForClients, 
					Resources.MaterialLibraryServer, MessageType.Normal);
			}
			// Clearing through the property raises the change notification and disables the send
			// command again.
			MessageForClients = "";
		}

		private bool CanSendMessageToClients()
		{
			return !string.IsNullOrWhiteSpace(this._messageForClients);
		}

		public RelayCommand SendMessageToClientsCommand =>
			this._sendMessageToClientsCommand ?? (this._sendMessageToClientsCommand = 
				new RelayCommand(SendMessageToClients, CanSendMessageToClients));

		private void KeyDownOnMessageForClients(KeyEventArgs e)
		{
			// Only the Return key sends; every other key is ignored.
			if (e.Key != Key.Return) return;
			SendMessageToClients();
		}

		public RelayCommand<KeyEventArgs> KeyDownOnMessageForClientsCommand =>
			this._keyDownOnMessageForClientsCommand ?? (this._keyDownOnMessageForClientsCommand =
				new RelayCommand<KeyEventArgs>(KeyDownOnMessageForClients));

		#endregion	// Libraries and Backups
	}
}
