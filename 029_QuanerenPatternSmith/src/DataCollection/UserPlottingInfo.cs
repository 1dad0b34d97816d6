// Stand-in for the usage side of the data-collection service (an outside server). Messages are built from
// 012's definitions and handed to ProtobufSupport, which sends nothing when no server address is known (only
// the test-server setting gives one). Fault (E-stop) records are kept by no part of this product, so there
// are none to upload.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Plotting.Data;
using Quaneren.PatternSmith.Composition;
using Quaneren.PatternSmith.Security;
using Quaneren.Security;

namespace Quaneren.PatternSmith.DataCollection {
  public static class UserPlottingInfo {
    private static readonly object TimerLock = new object();
    private static Timer _dataCollectionTimer;

    private static DataCollectionSettings Settings => AppSettings.Default.DataCollectionSettings;

    private static string ServerUrl => Settings.UseTestServer ? Settings.TestServerUrl : null;

    private static string SoftwareVersion => typeof(UserPlottingInfo).Assembly.GetName().Version.ToString();

    /// <summary>
    /// Keeps the periodic upload in step with the settings: running while data collection is on and the
    /// licence is valid, stopped otherwise. The settings are saved.
    /// </summary>
    public static void DataCollectionSettings_SettingsChanged(object sender, EventArgs e) {
      if (Settings.EnableDataCollection && Rights.Management.GetUnlockStatus() == PermissionStatus.Unlocked) StartDataCollectionTimer();
      else ShutdownBackgroundTask();
      AppSettings.Default.Save();
    }

    public static void StartDataCollectionTimer() {
      lock (TimerLock) {
        if (_dataCollectionTimer != null) return;
        var period = TimeSpan.FromMinutes(Math.Max(1, Settings.DataCollectionTimerInterval));
        _dataCollectionTimer = new Timer(_ => DataCollectionTimerTick(), null, period, period);
      }
    }

    public static void ShutdownBackgroundTask() {
      lock (TimerLock) {
        _dataCollectionTimer?.Dispose();
        _dataCollectionTimer = null;
      }
    }

    private static void DataCollectionTimerTick() {
      try {
        if (DateTime.UtcNow < Settings.PauseDataCollectionUntil) return;
        if (ShouldUploadClientSnapshot()) UploadClientSnapshot();
        if (HasSoftwareInfoChanged()) SendSoftwareInfoToDataCollection();
      }
      catch (Exception exception) {
        Logger.LogException(exception);
      }
    }

    public static void UploadEStopInfo(bool testMode) {
      // No part of the product records E-stops for upload: nothing to send.
    }

    public static bool HasSoftwareInfoChanged() {
      return Settings.LastSoftwareInfoHash != GetSoftwareInfoHash();
    }

    public static void SendSoftwareInfoToDataCollection() {
      var info = new SoftwareInfo {
        EventTime = DateTime.UtcNow.ToProtoBuf(),
        IsDataCollectionEnabled = Settings.EnableDataCollection,
        SoftwareName = ApplicationContainer.ApplicationNameNoVersion,
        SoftwareVersion = SoftwareVersion
      };
      SetIds(info);
      if (ProtobufSupport.Send(info, nameof(SoftwareInfo), true, out var result, null, ServerUrl) != ProtobufSupport.SendResult.Success) return;

      Settings.LastSoftwareInfoHash = GetSoftwareInfoHash();
      if (result != null) DataCollectionUtilities.ProcessDataCollectionResult(result);
    }

    public static bool ShouldUploadClientSnapshot() {
      return DateTime.UtcNow - Settings.LastClientSnapshotUploadTime > TimeSpan.FromDays(Settings.ClientSnapshotUploadInterval);
    }

    public static void UploadClientSnapshot() {
      var snapshot = new ClientSnapshot {
        EventTime = DateTime.UtcNow.ToProtoBuf(),
        SoftwareName = ApplicationContainer.ApplicationNameNoVersion,
        SoftwareVersion = SoftwareVersion
      };
      var ids = NetworkUtilities.GetNetworkGuid(false).GuidToNetworkOrder();
      snapshot.SystemIdMostSigBits = ids[0];
      snapshot.SystemIdLeastSigBits = ids[1];
      ids = Rights.Management.GetUnlock().UnlockId.GuidToNetworkOrder();
      snapshot.UnlockIdMostSigBits = ids[0];
      snapshot.UnlockIdLeastSigBits = ids[1];
      if (ProtobufSupport.Send(snapshot, nameof(ClientSnapshot), true, out var result, null, ServerUrl) != ProtobufSupport.SendResult.Success) return;

      Settings.LastClientSnapshotUploadTime = DateTime.UtcNow;
      if (result != null) DataCollectionUtilities.ProcessDataCollectionResult(result);
    }

    /// <summary>
    /// With data collection off, files waiting in the uploads folder are dropped once older than the
    /// 60 days after which App's diagnostic upload drops them too.
    /// </summary>
    public static void DeleteOldDataCollectionFiles() {
      var path = Constants.QuanerenUploadsPath;
      if (!Directory.Exists(path)) return;
      foreach (var file in Directory.EnumerateFiles(path)) {
        try {
          if (DateTime.UtcNow - File.GetCreationTimeUtc(file) > TimeSpan.FromDays(60)) File.Delete(file);
        }
        catch (Exception exception) {
          Logger.LogException(exception);
        }
      }
    }

    private static void SetIds(SoftwareInfo info) {
      var ids = NetworkUtilities.GetNetworkGuid(false).GuidToNetworkOrder();
      info.SystemIdMostSigBits = ids[0];
      info.SystemIdLeastSigBits = ids[1];
      ids = Rights.Management.GetUnlock().UnlockId.GuidToNetworkOrder();
      info.UnlockIdMostSigBits = ids[0];
      info.UnlockIdLeastSigBits = ids[1];
    }

    private static string GetSoftwareInfoHash() {
      using (var sha = SHA256.Create()) {
        var text = ApplicationContainer.ApplicationNameNoVersion + "|" + SoftwareVersion + "|" + Settings.EnableDataCollection;
        return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
      }
    }
  }
}
