using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Plotting.Data;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.Security;
using Google.Protobuf;
using System;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;

namespace Quaneren.PatternSmith.DataCollection {
  /// <summary>
  /// Utilities for uploading data collection information.
  /// </summary>
  public static class DataCollectionUtilities {
    //------------------------------------------------------------------------------------------
    /// <summary>
    /// Creates a <see cref="SoftwareException"/> object from the specified file.
    /// </summary>
    /// <param name="fileName">The file from which to create the exception.</param>
    /// <param name="useTestCompany">If true, use a fixed system ID for use in test mode.</param>
    /// <returns>The software exception object.</returns>
    private static SoftwareException CreateSoftwareExceptionFromFile(string fileName, bool useTestCompany = false) {
      var retVal = new SoftwareException();

      // Open the zip in update mode. This seems to be necessary for smooth operation if there are issues with the underlying
      // diagnostic archive in future versions.
      using (var fileResult = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
        using (var archive = new ZipArchive(fileResult.Stream, ZipArchiveMode.Update)) {
          // In the zip file, we have version info with something like "Product Name version: Version string". Parse this.
          var stream = archive.GetEntry("version-info.txt")?.Open() ?? throw new IOException("Unable to open version info file version-info.txt in diagnostic archive " + fileName + ".");
          using (var reader = new StreamReader(stream)) {
            var vi = reader.ReadLine() ?? throw new IOException("Unable to read version info from file version-info.txt in diagnostic archive " + fileName + ".");

            // The greedy first group takes everything up to the last " version: ", so "A version:
            // B version: 1.2" gives product "A version: B" and version "1.2".
            var match = Regex.Match(vi, "(.*) version: (.*)");
            // A successful match of this pattern always has three groups (the whole match plus two
            // captures), so only a failed match rejects the line.
            if (!match.Success || match.Groups.Count != 3) throw new IOException("Invalid version info file version-info.txt in diagnostic archive " + fileName + @".");

            retVal.ProductName = match.Groups[1].Value;
            retVal.ProductVersion = match.Groups[2].Value;
            retVal.X64 = true;
          }

          // The project name is optional; when the entry is missing or unreadable, an empty name
          // is sent rather than failing the upload.
          var projectFileName = string.Empty;
          try {
            var projectInfoFile = archive.GetEntry("active-project.txt");
            if (projectInfoFile != null) {
              using (var reader = new StreamReader(projectInfoFile.Open())) {
                // ReadLine returns null for an empty entry, so that case falls back to an empty
                // name.
                projectFileName = reader.ReadLine() ?? string.Empty;
              }
            }
          } catch (Exception ex) {  // either open or read failed, but this is not mission critical.
            Logger.LogException(ex);
          }


          retVal.ProjectFileName = projectFileName;
        }
      }

      // Attach the zip file as a bytestring. Need to open it again because we closed the ZipArchive in update mode.
      using (var fileResultForRead = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) {
        // The archive was closed above, so this fresh stream starts at offset zero and the whole
        // file, as it stands after the update-mode close, is copied into the message.
        retVal.DiagnosticZipFile = ByteString.FromStream(fileResultForRead.Stream);
      }

      // Uses the local-time creation stamp of the archive file as the exception time, not the
      // upload time.
      retVal.ExceptionTime = File.GetCreationTime(fileName).ToProtoBuf();

      // System and unlock id.
      var ids = (useTestCompany ? new Guid("59a107b2-6ce4-4e94-a51b-a45072e2520b") : NetworkUtilities.GetNetworkGuid(false)).GuidToNetworkOrder();
      // GuidToNetworkOrder yields the most significant half at index 0 and the least significant
      // half at index 1; the unlock id below uses the same split.
      retVal.SystemIdLeastSigBits = ids[1];
      retVal.SystemIdMostSigBits = ids[0];

      ids = Rights.Management.GetUnlock().UnlockId.GuidToNetworkOrder();
      retVal.UnlockIdLeastSigBits = ids[1];
      retVal.UnlockIdMostSigBits = ids[0];

      return retVal;
    }

    //------------------------------------------------------------------------------------------
    /// <summary>
    /// Uploads the information for the unhandled exception in the specified zip file to the Quaneren server, then
    /// deletes the file if the upload completed successfully.
    /// </summary>
    /// <param name="fileName">The name of the file containing the diagnostic information to be uploaded.</param>
    /// <param name="testMode">True if we are in test mode, and should not delete the file, and should use the system id
    /// for test machines. False otherwise.</param>
    /// <remarks>It is the caller's responsibility to check if error reporting is on before invoking this function. This routine
    /// simply does the upload.</remarks>
    public static void UploadAndDeleteDiagnosticFile(string fileName, bool testMode = false) {
      // Builds the whole payload, archive bytes included, before any network call, so an
      // unreadable or malformed archive throws here and the file stays on disk for a later
      // attempt.
      var exception = CreateSoftwareExceptionFromFile(fileName, testMode);

      var serverUrl = AppSettings.Default.DataCollectionSettings.UseTestServer ? AppSettings.Default.DataCollectionSettings.TestServerUrl : null;
      if (ProtobufSupport.SendSoftwareExceptionInfo(true, exception, out var collectionResult, null, serverUrl) == ProtobufSupport.SendResult.Success) {
        ProcessDataCollectionResult(collectionResult);

        // Deletion happens only after a successful send and after the returned settings are
        // applied; a failed send, or test mode, leaves the file in place to be uploaded again.
        if (!testMode) File.Delete(fileName);
      }
    }

    //------------------------------------------------------------------------------------------
    /// <summary>
    /// Process the data collection result to modify existing settings.
    /// </summary>
    /// <param name="collectionResult">The collection result to process.</param>
    public static void ProcessDataCollectionResult(CollectionResult collectionResult) {
      // Disable updating Settings each time we adjust something.
      AppSettings.Default.DataCollectionSettings.DataCollectionSettingsChanged -= UserPlottingInfo.DataCollectionSettings_SettingsChanged;

      // Any return indicates we can query again in part of a day.
      AppSettings.Default.DataCollectionSettings.LastDataCollectionQueryTime = DateTime.UtcNow;

      // Update the collection settings as specified in the response. The server indicates which fields are safe to set by putting them in
      // the WhatIsCollected collection. So this mess of parsing what it has collected allows us to some degree of future-proofing in that
      // even though we don't send all the fields that the settings may send, we can adapt in the future to have the settings parse what to
      // use from the response.
      if (collectionResult.ClientSnapshotIntervalDays > 0) {  // This is always sent in the response.
        // Zero or negative intervals are ignored so a missing value cannot reset the existing
        // interval.
        AppSettings.Default.DataCollectionSettings.ClientSnapshotUploadInterval = (int)collectionResult.ClientSnapshotIntervalDays;
      }

      // The threshold changes only when the server lists "pauses" with an integer value; otherwise
      // the current threshold is kept.
      if (collectionResult.WhatIsCollected.TryGetValue("pauses", out var valueStr) && int.TryParse(valueStr, out var value)) {
        AppSettings.Default.DataCollectionSettings.PauseReportingThreshold = value;
      }

      // This value is always sent.
      AppSettings.Default.DataCollectionSettings.SetReportTypesToSend((int)collectionResult.CollectionType);

      // A pause time in the past, or at now, leaves any existing pause setting unchanged.
      var dateTime = collectionResult.DisableUntil.FromProtoBufToDateTime();
      if (dateTime > DateTime.UtcNow)
        AppSettings.Default.DataCollectionSettings.PauseDataCollectionUntil = dateTime;

      // The handler is re-attached only after all fields are set, so it is not invoked once for
      // each change; an exception above would leave it detached.
      AppSettings.Default.DataCollectionSettings.DataCollectionSettingsChanged += UserPlottingInfo.DataCollectionSettings_SettingsChanged;
      AppSettings.Default.Save();
    }
  }
}
