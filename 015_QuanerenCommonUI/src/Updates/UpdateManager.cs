/*
 * Drives update notification by keeping the check state (UpdateInfo) and the last server feed as
 * XML files in an Updates folder under the rights' unlock path. It shows the notification dialog
 * when one is due and asks the update server for a new feed. Automatic checks run in a single
 * long-running background task that first waits up to five minutes. User checks stop any
 * background task, then run at once behind a progress dialog. Each request saves the new feed,
 * compares it with the stored one, updates availability and notification timing, and downloads the
 * feed's URLs into the cache when the feed changed. The static UpdateInfo is shared under a lock
 * and is normally held only for one call.
 */
using System.Reflection;
using System.Windows;
using Quaneren.Common.UI.Security;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using Quaneren.Common.UI.Progress;
using Quaneren.Common.UI.Updates;
using Quaneren.Core.Logging;
using System.IO;
using System;
using System.Xml.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Security;
using System.Xml.XPath;
using System.Xml;

namespace Quaneren.Common.UI.Updates
{
	/// <summary>
	/// Shared between the starting thread and the worker. UserRequest picks how errors and the
	/// availability flag are handled, ShutdownToken stops the initial wait and the download loop,
	/// and BackgroundTask is the task running the request.
	/// </summary>
	public class BackgroundUpdaterTask
	{
		public bool UserRequest;
		public CancellationTokenSource ShutdownToken = new CancellationTokenSource();
		public Task BackgroundTask;
		public UpdateNotificationBuilder Builder;
	}

	/// <summary>Main entry point for update notification support</summary>
	/// <remarks>When a UI app starts up, it should call DisplayUpdateNotifications() once.
	/// When the app shuts down, it should call ShutdownUpdateManager().</remarks>
	public static class UpdateManager
	{
		public const string UpdateInfoDirName = @"Updates";
		private const string UpdateInfoFileName = @"Update.info";
		private const string UpdateFeedFileName = @"Update.feed";

		internal const string UpdateLogFileName = @"Update.log";

		private const  string LogTag = "[UpdateManager]";
		private static EventLogger _logger;

		/// <summary>
		/// 300000 ms, which is the five minutes named in WaitTimeoutStr for the log.
		/// </summary>
		private const int WaitTimeout = 5 * 60*1000;
		private const string WaitTimeoutStr = "5 Minutes";

		/// <summary>
		/// Guards only reads and writes of the _updateInfo reference, not changes to the fields of
		/// the object it holds.
		/// </summary>
		private static readonly object UpdateLock = new object();
		private static UpdateInfo _updateInfo;

		/// <summary>
		/// The one automatic request; it is replaced only after the previous one has completed and
		/// is cleared by ShutdownBackgroundTask.
		/// </summary>
		private static BackgroundUpdaterTask _updaterTask;

		public static event EventHandler<EventArgs<Guid>> RegisterMachineInfo;

		/// <summary>
		/// Creates the logger once per process, so later calls keep the first log location even for
		/// other rights. When rights are null or the folder can't be created, the path collapses to
		/// the bare Update.log file name.
		/// </summary>
		internal static void SetLogFileDir(RightsManagementBase rights)
		{
			if (_logger == null)
			{
				var updateInfoDir = string.Empty;
				if (rights != null)
				{
					updateInfoDir = Path.Combine(rights.UnlockPath, UpdateInfoDirName);
					if (!Directory.Exists(updateInfoDir))
					{
						try
						{
							CommonFolderAccess.CreateAppDataFolder(updateInfoDir);
						}
						catch (Exception)
						{
							updateInfoDir = string.Empty;
						}
					}
				}

				_logger = new EventLogger(LogTag, Path.Combine(updateInfoDir, UpdateLogFileName));
			}
		}

		public static void LogEvent(string format, params object[] args)
		{
			_logger?.LogEvent(format, args);
		}

		public static void LogException(Exception exception, bool dumpStack)
		{
			_logger?.LogException(exception, dumpStack);
		}

		private static bool HaveUpdateInfo
		{
			get
			{
				lock (UpdateLock)
					return (_updateInfo != null);
			}
		}

		private static UpdateInfo UpdateInfo
		{
			get
			{
				lock (UpdateLock)
					return _updateInfo;
			}
			set
			{
				lock (UpdateLock)
					_updateInfo = value;
			}
		}

		public static void SetUpdateQueryFrequency(RightsManagementBase rights, UpdateQueryFrequency frequency)
		{
			SetUpdateQueryFrequency(rights, (int)frequency);
		}

		/// <summary>
		/// When no call is holding UpdateInfo, it is loaded from disk for this change and released
		/// afterwards. When a call is holding it, the new day count is written into that shared
		/// object and saved from it.
		/// </summary>
		public static void SetUpdateQueryFrequency(RightsManagementBase rights, int days)
		{
			SetLogFileDir(rights);

			var haveUpdateInfo = HaveUpdateInfo;

			if (!haveUpdateInfo)
			{
				UpdateInfo = LoadUpdateInfo(rights);
			}

			try
			{
				UpdateInfo.NotificationDays = days;

				SaveUpdateInfo(rights, UpdateInfo);
			}
			finally
			{
				if (!haveUpdateInfo)
				{
					UpdateInfo = null;
				}
			}
		}
		
		/// <summary>
		/// Displays the Update Notifications.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="rights">The rights.</param>
		/// <param name="queryFrequency">The query frequency.</param>
		/// <returns>
		///   <c>true</c> if updates available; <c>false</c> otherwise
		/// </returns>
		public static bool DisplayUpdateNotifications(Window owner, RightsManagementWithUpdates rights, UpdateQueryFrequency queryFrequency)
		{
			var builder = new UpdateNotificationBuilder(owner, rights, queryFrequency);
			builder.AddProductIdAndVersion(rights.UpdateProductId, GetVersion(Assembly.GetEntryAssembly()));

			return DisplayUpdateNotifications(builder);
		}

		/// <summary>
		/// Displays the Update Notifications.
		/// </summary>
		/// <returns>
		///   <c>true</c> if updates available; <c>false</c> otherwise
		/// </returns>
		public static bool DisplayUpdateNotifications(UpdateNotificationBuilder builder)
		{
			// ProductVersionList holds id and version pairs, so an empty list or an odd count such
			// as 3 is rejected before anything else runs.
			if ((builder.ProductVersionList.Count == 0) || ((builder.ProductVersionList.Count % 2) != 0))
			{
				throw new ArgumentException("ProductVersionList");
			}

			// Returns without reading any files when the rights don't allow update checks.
			if (!builder.Rights.CheckForUpdates)
			{
				return false;
			}

			var updateAvailable = false;

			try
			{
				SetLogFileDir(builder.Rights);

				_logger?.LogStartOfEvent();

				var haveUpdateInfo = HaveUpdateInfo;

				if (!haveUpdateInfo)
				{
					UpdateInfo = LoadUpdateInfo(builder.Rights);
				}

				// A notification needs both a due time and a stored feed from an earlier request
				// that still lists updates; the state given to the dialog is saved right after
				// Show returns.
				if (UpdateInfo.NotificationsPending)
				{
					var updateFeed = LoadUpdateFeed(builder.Rights);

					if (updateFeed.AnyUpdatesAvailable())
					{
						UpdateNotificationDialog.Show(builder, UpdateInfo, updateFeed, checkUpdatesRequest: true);

						SaveUpdateInfo(builder.Rights, UpdateInfo);

						updateAvailable = true;
					}
				}

				// Independently of any dialog, a background request starts once LastCheck is old
				// enough for the chosen frequency.
				if (UpdateInfo.NeedToQueryUpdate(builder.QueryFrequency))
				{
					StartBackgroundInfoRequest(builder);
				}

				return updateAvailable;
			}
			finally
			{
				_logger?.LogEndOfEvent();

				UpdateInfo = null;
			}
		}

		public static void QueryNotificationsNow(UpdateNotificationBuilder builder)
		{
			if ((builder.ProductVersionList.Count == 0) || ((builder.ProductVersionList.Count % 2) != 0))
			{
				throw new ArgumentException("ProductVersionList");
			}
			
			SetLogFileDir(builder.Rights);

			_logger?.LogStartOfEvent();

			var haveUpdateInfo = HaveUpdateInfo;

			if (!haveUpdateInfo)
			{
				UpdateInfo = LoadUpdateInfo(builder.Rights);
			}

			// Any automatic request is cancelled and waited for first, so only this request writes
			// the Update.info and Update.feed files.
			ShutdownBackgroundTask();

			var progressWindow = ProgressDialog.Create(builder.Owner, UpdateManagerResources.CheckingForUpdatesHeader);
			progressWindow.ProgressDialog.ImageName = "Update";

			var progressDialog = progressWindow.ProgressDialog;
			var updaterTask = new BackgroundUpdaterTask()
			{
				Builder = builder,
				UserRequest = true,
			};
			// Shares this token source with the progress dialog; the worker checks the token
			// before and between downloads.
			progressDialog.CancellationToken = updaterTask.ShutdownToken;

			// QueryUpdateInfoTask skips the five-minute wait, and UserRequest makes request errors
			// fault the task instead of being swallowed.
			updaterTask.BackgroundTask = Task.Factory.StartNew(
				QueryUpdateInfoTask,
				updaterTask);

			progressWindow.ShowDialog(updaterTask.BackgroundTask);

			_logger?.LogEndOfEvent();

			// Outcomes are checked in order: cancellation first, then a fault, then a task that
			// never completed, and each of these ends with a message box.
			if (progressDialog.CancellationToken.IsCancellationRequested || updaterTask.BackgroundTask.IsCanceled)
			{
				UniformMessageBox.ShowInformation(builder.Owner, UpdateManagerResources.QueryNotificationsCanceled);
				return;
			}

			if (updaterTask.BackgroundTask.IsFaulted)
			{
				var exception = updaterTask.BackgroundTask.Exception ??
					new Exception(UpdateManagerResources.QueryNotificationsNowFailedUnknownReason);
				UniformMessageBox.ShowError(builder.Owner, exception.Message);
				return;
			}

			if (!updaterTask.BackgroundTask.IsCompleted)
			{
				UniformMessageBox.ShowError(builder.Owner, UpdateManagerResources.QueryNotificationsNowFailed);
				return;
			}

			var updatesAvailable = false;
			// The worker has just written fresh state, so UpdateInfo is reloaded from disk rather
			// than reusing the copy loaded above.
			if (File.Exists(GetUpdateFeedFilename(builder.Rights)))
			{
				UpdateInfo = LoadUpdateInfo(builder.Rights);

				if (UpdateInfo.UpdateAvailable)
				{
					var updateFeed = LoadUpdateFeed(builder.Rights);

					if (updateFeed.AnyUpdatesAvailable())
					{
						updatesAvailable = true;
						UpdateNotificationDialog.Show(builder, UpdateInfo, updateFeed);

						SaveUpdateInfo(builder.Rights, UpdateInfo);
					}
				}
			}

			if (!updatesAvailable)
			{
				UniformMessageBox.ShowInformation(builder.Owner, UpdateManagerResources.NoUpdatesAvailable);
			}
		}

		/// <summary>
		/// Asks the server for a feed and records the result. A user request takes the server's
		/// availability flag as is, while a background request can only raise the flag from false
		/// to true, and only when the feed changed. When updates are available and the feed
		/// changed, the notification clock is reset so NotificationsPending is true at once. Errors
		/// are logged and rethrown for user requests only; a background failure before the feed
		/// arrives returns null with feedDataChanged false.
		/// </summary>
		private static UpdateFeed RequestUpdateInfo(bool userRequest, UpdateNotificationBuilder builder, out bool feedDataChanged)
		{
			UpdateFeed updateFeed = null;
			feedDataChanged = false;

			try
			{
				var updateAvailable = false;

				// Make server request for updates
				updateFeed = RequestUpdateFeed(builder, out updateAvailable);

				var haveUpdateInfo = HaveUpdateInfo;

				try
				{
					if (!haveUpdateInfo)
					{
						UpdateInfo = LoadUpdateInfo(builder.Rights);
					}

					// The previous feed is read before it is overwritten so the two can be
					// compared; a missing or unreadable file yields an empty feed.
					var lastUpdateFeed = LoadUpdateFeed(builder.Rights);

					// A null feed deletes the stored file through SaveXml and is then replaced by
					// an empty feed for the comparison.
					SaveUpdateFeed(builder.Rights, updateFeed);

					if (updateFeed == null)
					{
                        updateFeed = new UpdateFeed();
					}

					feedDataChanged = !updateFeed.FeedsEqual(lastUpdateFeed);

					// Today is midnight, so NeedToQueryUpdate counts whole days from the start of
					// the check day.
					UpdateInfo.LastCheck = DateTime.Today;

					// LastCheck is only updated when server is contacted
					if (userRequest)
					{
						UpdateInfo.UpdateAvailable = updateAvailable;
					}
					else if ((updateAvailable) &&
						(!UpdateInfo.UpdateAvailable) &&
						(feedDataChanged))
					{
						UpdateInfo.UpdateAvailable = true;
					}

					if (UpdateInfo.UpdateAvailable && feedDataChanged)
					{
						//Reset the time since last notification
						UpdateInfo.ResetNotifications();
					}

					SaveUpdateInfo(builder.Rights, UpdateInfo);
				}
				finally
				{
					if (!haveUpdateInfo)
					{
						UpdateInfo = null;
					}
				}
			}
			catch (Exception exception)
			{
				_logger?.LogException(exception, dumpStack: false);

				if (userRequest)
				{
					throw;
				}
			}

			return updateFeed;
		}

		private static void FireRegisterMachineInfo(object d)
		{
			var registerMachineInfo = RegisterMachineInfo;
			if (registerMachineInfo != null)
			{
				var guid = NetworkUtilities.GetNetworkGuid();
				registerMachineInfo(d, new EventArgs<Guid>(guid));
			}
		}

		/// <summary>
		/// Entry point of the automatic request. It waits up to WaitTimeout, returning early when
		/// the token is cancelled, then runs the shared request, which rechecks the token and does
		/// only its cleanup when cancelled.
		/// </summary>
		private static void RequestUpdateInfoTask(object d)
		{
			var backgroundTaskInfo = (BackgroundUpdaterTask)d;

			SetLogFileDir(backgroundTaskInfo.Builder.Rights);

			_logger?.LogEvent("Starting Background Info Request");

			var cancelToken = backgroundTaskInfo.ShutdownToken.Token;

			if (cancelToken.IsCancellationRequested)
			{
				_logger?.LogEvent("Background Info Request Cancelled");
				return;
			}

			_logger?.LogEvent("Waiting for Preprocessing Wait time ({0})", WaitTimeoutStr);

			// wait timeout or being cancelled
			cancelToken.WaitHandle.WaitOne(WaitTimeout);

			_logger?.LogEvent("Preprocessing Wait time Complete");

			RequestUpdateInfoTaskNoWait(d);
		}

		private static void RequestUpdateInfoTaskNoWait(object d)
		{
			var backgroundTaskInfo = (BackgroundUpdaterTask)d;

			var cancelToken = backgroundTaskInfo.ShutdownToken.Token;

			var downloadedAllUpdates = false;

			if (!cancelToken.IsCancellationRequested)
            {
				var isFirstTimeSettingIpRecord = false;

				// A first-time request is one with no stored Update.info and an unlock id equal to
				// Guid.Empty; only that case raises RegisterMachineInfo below.
				if (!File.Exists(GetUpdateInfoFilename(backgroundTaskInfo.Builder.Rights)) &&
					(backgroundTaskInfo.Builder.Rights.GetUnlock().UnlockId == Guid.Empty))
				{
					isFirstTimeSettingIpRecord = true;
				}

				var feedDataChanged = false;
				var updateFeed = RequestUpdateInfo(backgroundTaskInfo.UserRequest, backgroundTaskInfo.Builder, out feedDataChanged);

				// feedDataChanged is false whenever updateFeed is null after a failed request, so
				// this test never dereferences a null feed.
				if (feedDataChanged && !updateFeed.AnyUpdatesAvailable())
				{
					feedDataChanged = false; // no updates available so exit without downloading
				}

				try
				{
					if (!cancelToken.IsCancellationRequested)
					{
						// The flag is cleared before each download and set again after it, so a
						// break on cancellation, or a cancellation before the loop, leaves it
						// false. Example: with three URLs and cancellation seen after the second,
						// the flag stays false and the cache is deleted below.
						downloadedAllUpdates = true; // until we know that we've not downloaded all updates

						if (feedDataChanged)
						{
							var updateUrlList = updateFeed.BuildUrlList();
							foreach (var updateUrl in updateUrlList)
							{
								downloadedAllUpdates = false;
								DownloadManager.DownloadToCache(backgroundTaskInfo.Builder.Rights, updateUrl);

								if (cancelToken.IsCancellationRequested)
								{
									break;
								}

								downloadedAllUpdates = true;
							}
						}
					}

					// Registration happens only after the downloads finish uncancelled; an
					// exception from a download skips it and is only logged.
					if (!cancelToken.IsCancellationRequested && isFirstTimeSettingIpRecord)
					{
						FireRegisterMachineInfo(d);
					}
				}
				catch (Exception exception)
				{
					_logger?.LogException(exception, dumpStack: false);
				}
			}

			// A completed set of downloads survives cancellation; otherwise the whole update cache
			// is removed.
			if (cancelToken.IsCancellationRequested && !downloadedAllUpdates)
			{
				DownloadManager.DeleteUpdateCache(backgroundTaskInfo.Builder.Rights);
			}

			if (cancelToken.IsCancellationRequested)
			{
				_logger?.LogEvent("Background Info Request Cancelled");
			}

			_logger?.LogEvent("Exiting Background Info Request");
		}

		/// <summary>
		/// Entry point of a user request: it does the same work as the automatic one but without
		/// the initial wait.
		/// </summary>
		private static void QueryUpdateInfoTask(object d)
		{
			var backgroundTaskInfo = (BackgroundUpdaterTask)d;

			SetLogFileDir(backgroundTaskInfo.Builder.Rights);

			_logger?.LogEvent("Starting Background Info Request");

			if (backgroundTaskInfo.ShutdownToken.Token.IsCancellationRequested)
			{
				_logger?.LogEvent("Background Info Request Cancelled");
				return;
			}

			RequestUpdateInfoTaskNoWait(d);
		}

		private static void StartBackgroundInfoRequest(UpdateNotificationBuilder builder)
		{
			// Starts nothing while the previous automatic request is still running. LongRunning
			// asks for a dedicated thread, since the task may sit in its five-minute wait.
			var mRunning = ((_updaterTask != null) && (!_updaterTask.BackgroundTask.IsCompleted));
			if (mRunning)
			{
				return;
			}

			_updaterTask = new BackgroundUpdaterTask()
			{
				Builder = builder,
				UserRequest = false,
			};
			var t = Task.Factory.StartNew(RequestUpdateInfoTask, _updaterTask, TaskCreationOptions.LongRunning);
			_updaterTask.BackgroundTask = t;
		}

		/// <summary>Notify the UpdateManager to shutdown all background processes.</summary>
		public static void ShutdownBackgroundTask()
		{
			// Cancels the token, then blocks the caller until the task ends, which can include
			// finishing a download already in progress.
			if ((_updaterTask != null) && (_updaterTask.BackgroundTask != null))
			{
				SetLogFileDir(_updaterTask.Builder.Rights);

				_updaterTask.ShutdownToken.Cancel();

				if ((_updaterTask.BackgroundTask != null) && (!_updaterTask.BackgroundTask.IsCompleted))
				{
					_updaterTask.BackgroundTask.Wait();
				}

				_updaterTask = null;
			}
		}

		/// <summary>Gets the version of the assembly as a string.</summary>
		public static string GetVersion(Assembly assembly)
		{
			return assembly.GetName().Version.ToString();
		}

		/// <summary>Notification that the UpdateManager should shutdown.</summary>
		/// <remarks>This method should be called from Application.OnExit.</remarks>
		public static void ShutdownUpdateManager()
		{
			ShutdownBackgroundTask();
		}

		/// <summary>
		/// Returns null, with updateAvailable false, when the server sends no data or the reply has
		/// no products element; otherwise the feed's loader decides availability.
		/// </summary>
		private static UpdateFeed RequestUpdateFeed(UpdateNotificationBuilder builder, out bool updateAvailable)
		{
			updateAvailable = false;
			UpdateFeed updateFeed = null;

			var updateDataElement = QueryUpdateInfo.RequestUpdateInfo(builder.QueryStagingHost, builder.Rights.GetUnlock().UnlockId, builder.CustomStagingHostUrl, builder.ProductVersionList.ToArray());
			if (updateDataElement != null)
			{
				var productElement = updateDataElement.XPathSelectElement("//products");
				if (productElement != null)
				{
					updateFeed = new UpdateFeed();
					updateAvailable = updateFeed.LoadFromJson(productElement);
				}
			}

			return updateFeed;
		}

		public static string GetUpdateInfoFilename(RightsManagementBase rights)
		{
			return Path.Combine(rights.UnlockPath, UpdateInfoDirName, UpdateInfoFileName);
		}

		public static UpdateInfo LoadUpdateInfo(RightsManagementBase rights)
		{
			SetLogFileDir(rights);

			return LoadXml<UpdateInfo>(GetUpdateInfoFilename(rights));
		}

		public static void SaveUpdateInfo(RightsManagementBase rights, UpdateInfo updateInfo)
		{
			SetLogFileDir(rights);

			var updateInfoDir = Path.Combine(rights.UnlockPath, UpdateInfoDirName);
			var infoFile = Path.Combine(updateInfoDir, UpdateInfoFileName);

			// When the Updates folder can't be created, the file goes directly into the unlock
			// path, or nothing is saved when that folder is missing too. A null updateInfo skips
			// the folder step and deletes the file.
			if ((updateInfo != null) && !Directory.Exists(updateInfoDir))
			{
				try
				{
					CommonFolderAccess.CreateAppDataFolder(updateInfoDir);
				}
				catch (Exception)
				{
					if (!Directory.Exists(rights.UnlockPath))
					{
						return;
					}

					infoFile = Path.Combine(rights.UnlockPath, UpdateInfoFileName);
				}
			}

			SaveXml<UpdateInfo>(infoFile, updateInfo);
		}

		public static string GetUpdateFeedFilename(RightsManagementBase rights)
		{
			return Path.Combine(rights.UnlockPath, UpdateInfoDirName, UpdateFeedFileName);
		}

		public static UpdateFeed LoadUpdateFeed(RightsManagementBase rights)
		{
			SetLogFileDir(rights);

			return LoadXml<UpdateFeed>(GetUpdateFeedFilename(rights));
		}

		private static void SaveUpdateFeed(RightsManagementBase rights, UpdateFeed updateFeed)
		{
			var updateInfoDir = Path.Combine(rights.UnlockPath, UpdateInfoDirName);
			var feedFile = Path.Combine(updateInfoDir, UpdateFeedFileName);

			// Same folder fallback as SaveUpdateInfo; a null feed deletes the stored feed file.
			if ((updateFeed != null) && !Directory.Exists(updateInfoDir))
			{
				try
				{
					CommonFolderAccess.CreateAppDataFolder(updateInfoDir);
				}
				catch (Exception)
				{
					if (!Directory.Exists(rights.UnlockPath))
					{
						return;
					}

					feedFile = Path.Combine(rights.UnlockPath, UpdateFeedFileName);
				}
			}

			SaveXml<UpdateFeed>(feedFile, updateFeed);
		}

		private static T LoadXml<T>(XmlReader reader)
		{
			var serializer = new XmlSerializer(typeof(T));
			return (T)serializer.Deserialize(reader);
		}

		/// <summary>
		/// A missing file yields a new default object; a file that can't be opened or parsed is
		/// logged, deleted and also replaced by a default.
		/// </summary>
		internal static T LoadXml<T>(string xmlFilename)
			where T : new()
		{
			if (!File.Exists(xmlFilename))
			{
				return new T();
			}

			try
			{
				using (var fileResult = FileUtilities.CallabexOpenStream(xmlFilename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
				{
					return LoadXml<T>(XmlReader.Create(fileResult.Stream));
				}
			}
			catch (Exception exception)
			{
				_logger?.LogException(exception, dumpStack: true);

				FileUtilities.DeleteFile(xmlFilename);

				return new T();
			}
		}

		internal static void SaveXml<T>(string filename, T saveObj)
		{
			// A null object deletes the file instead of writing an empty one.
			if (saveObj == null)
			{
				FileUtilities.DeleteFile(filename);
				return;
			}

			try
			{
				using (var writer = new StreamWriter(filename, false))
				{
					var serializer = new XmlSerializer(typeof(T));
					serializer.Serialize(writer, saveObj);
					writer.Close();
				}
			}
			catch (Exception exception)
			{
				// A failed write is logged and the possibly partial file is deleted, so the next
				// load sees a missing file and starts from defaults.
				_logger?.LogException(exception, dumpStack: true);

				FileUtilities.DeleteFile(filename);
			}
		}
	}
}
