/*
 * Keeps the data collection preferences as observable properties. Each one has a backing field, a
 * static default, and a static AtomicElement that links the field's name to a version 1 XML
 * constant with a reader and a builder. The four per-type Send flags are not stored on their own.
 * They are views over the single ReportTypesToSend flag word, further gated by unlock status, the
 * master switch and the pause time. Setters for the master switch, report types, timer interval
 * and job summary upload interval also raise DataCollectionSettingsChanged after Set. A static
 * helper can replace the master switch with a one-time value read from preferences.ini.
 */
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Serialization;
using Quaneren.PatternSmith.Security;
using Quaneren.Plotting.Data;
using Quaneren.Presentation.Core.Data;
using Quaneren.Security;
using System;
using System.IO;

namespace Quaneren.PatternSmith.DataCollection
{
	public class DataCollectionSettings : ObservableObject, IDataCollectionSettings
	{
		/// <summary>
		/// A report type counts as enabled only when all four checks pass: rights are Unlocked, the
		/// master switch is on, at least one of the given bits is set in _reportTypesToSend, and
		/// the current UTC time is later than PauseDataCollectionUntil. The checks short-circuit
		/// left to right, so the unlock status is queried on every read.
		/// </summary>
		private bool ReportTypeIsEnabled(DataCollectionConstants.DataTypes dataType)
		{
			return (Rights.Management.GetUnlockStatus() == PermissionStatus.Unlocked) && _enableDataCollection && ((_reportTypesToSend & dataType) != 0) && DateTime.UtcNow > PauseDataCollectionUntil;
		}

		/// <summary>
		/// Only the given bits change. For example, clearing 0b0100 from 0b0101 leaves 0b0001. The
		/// write goes through the ReportTypesToSend property rather than the field, so Set runs and
		/// DataCollectionSettingsChanged fires.
		/// </summary>
		private void SetReportTypeStatus(DataCollectionConstants.DataTypes dataType, bool enable)
		{
			if(enable)
				ReportTypesToSend = (_reportTypesToSend | dataType);
			else
				ReportTypesToSend = (_reportTypesToSend & ~dataType);
		}

		/// <summary>
		/// Reads and writes are asymmetric. Setting true only sets the bit, but the getter applies
		/// all the gates in ReportTypeIsEnabled, so a flag set to true still reads false while the
		/// master switch is off, rights are locked or a pause is active.
		/// </summary>
		public bool SendCrashReports { get { return ReportTypeIsEnabled(DataCollectionConstants.DataTypes.CrashReporting); } set { SetReportTypeStatus(DataCollectionConstants.DataTypes.CrashReporting, value); } }
		public bool SendJobSummaryData { get { return ReportTypeIsEnabled(DataCollectionConstants.DataTypes.JobSummaryData); } set { SetReportTypeStatus(DataCollectionConstants.DataTypes.JobSummaryData, value); } }
		public bool SendFaultReports { get { return ReportTypeIsEnabled(DataCollectionConstants.DataTypes.FaultReporting); } set { SetReportTypeStatus(DataCollectionConstants.DataTypes.FaultReporting, value); } }
		public bool SendMachineUsage { get { return ReportTypeIsEnabled(DataCollectionConstants.DataTypes.MachineUsageData); } set { SetReportTypeStatus(DataCollectionConstants.DataTypes.MachineUsageData, value); } }


		/// <summary>
		/// Raised on every assignment to EnableDataCollection, ReportTypesToSend,
		/// DataCollectionTimerInterval or JobSummaryUploadInterval. The invocation does not depend
		/// on whether Set saw a changed value, so an assignment of the same value still raises it.
		/// </summary>
		public event EventHandler DataCollectionSettingsChanged;

		public bool EnableDataCollection
		{
			get { return _enableDataCollection; }
			set
			{
				// Set runs before the event, so handlers read the new value of the field.
				Set(() => EnableDataCollection, ref _enableDataCollection, value);
				DataCollectionSettingsChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		private bool _enableDataCollection = EnableDataCollectionDefault;

		public static readonly bool EnableDataCollectionDefault = false;
		/// <summary>
		/// The element is named with nameof of the backing field, so renaming the field changes the
		/// name this element carries.
		/// </summary>
		public static readonly AtomicElement<bool> EnableDataCollectionElement = new AtomicElement<bool>(nameof(_enableDataCollection), EnableDataCollectionDefault,
			new AtomicVersion<bool>(1, DataCollectionSettingsXml.Constants.V0001.EnableDataCollection, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));


		public bool EnableProjectDataCollection
		{
			get { return _enableProjectDataCollection; }
			set { Set(() => EnableProjectDataCollection, ref _enableProjectDataCollection, value); }
		}
		private bool _enableProjectDataCollection = EnableProjectDataCollectionDefault;

		public static readonly bool EnableProjectDataCollectionDefault = true;
		public static readonly AtomicElement<bool> EnableProjectDataCollectionElement = new AtomicElement<bool>(nameof(_enableProjectDataCollection), EnableProjectDataCollectionDefault,
			new AtomicVersion<bool>(1, DataCollectionSettingsXml.Constants.V0001.EnableProjectDataCollection, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));


		public bool EnableNetworkDataCollection
		{
			get { return _enableNetworkDataCollection; }
			set { Set(() => EnableNetworkDataCollection, ref _enableNetworkDataCollection, value); }
		}
		private bool _enableNetworkDataCollection = EnableNetworkDataCollectionDefault;

		public static readonly bool EnableNetworkDataCollectionDefault = true;
		public static readonly AtomicElement<bool> EnableNetworkDataCollectionElement = new AtomicElement<bool>(nameof(_enableNetworkDataCollection), EnableNetworkDataCollectionDefault,
			new AtomicVersion<bool>(1, DataCollectionSettingsXml.Constants.V0001.EnableNetworkDataCollection, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// Returns the passed-in value unless preferences.ini exists in applicationDataPath and
		/// holds an integer for "Collection"/"Data". Nonzero maps to true and zero to false: "0"
		/// gives false, "2" gives true, and "yes" fails to parse, so the input is returned
		/// unchanged.
		/// </summary>
		public static bool CheckForEnableDataCollectionOverride(string applicationDataPath, bool enableDataCollection, bool deleteOverride = true)
		{
			string preferencesFilePath = Path.Combine(applicationDataPath, "preferences.ini");

			if(File.Exists(preferencesFilePath))
			{
				IniFile preferencesIni = new IniFile(preferencesFilePath);
				string dataCollectionOverride = preferencesIni.Read("Collection", "Data");
				int dataCollectionEnable;

				// TryParse returns false for a null or non-numeric string, so a missing entry
				// leaves enableDataCollection as passed in.
				if(int.TryParse(dataCollectionOverride, out dataCollectionEnable))
					enableDataCollection = (dataCollectionEnable != 0);

				// The file is deleted whenever it exists and deleteOverride is true, even if the
				// value did not parse, so the override is applied at most once.
				if(deleteOverride)
					FileUtilities.DeleteFile(preferencesFilePath);
			}

			return enableDataCollection;
		}

		public DataCollectionConstants.DataTypes ReportTypesToSend
		{
			get { return _reportTypesToSend; }
			set
			{
				Set(() => ReportTypesToSend, ref _reportTypesToSend, value);
				DataCollectionSettingsChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		private DataCollectionConstants.DataTypes _reportTypesToSend = ReportTypesToSendDefault;

		/// <summary>
		/// The int is cast without any check, so undefined bits are stored as well. The assignment
		/// goes through the property, so the change event is raised.
		/// </summary>
		public void SetReportTypesToSend(int reportTypes)
		{
			ReportTypesToSend = (DataCollectionConstants.DataTypes)reportTypes;
		}

		/// <summary>
		/// 0x7FFFFFFF sets bits 0 through 30, which enables every report type whose flag lies in
		/// those bits until the user clears it.
		/// </summary>
		public static readonly DataCollectionConstants.DataTypes ReportTypesToSendDefault = (DataCollectionConstants.DataTypes)0x7FFFFFFF;
		public static readonly AtomicElement<DataCollectionConstants.DataTypes> ReportTypesToSendElement = new AtomicElement<DataCollectionConstants.DataTypes>(nameof(_reportTypesToSend), ReportTypesToSendDefault,
			new AtomicVersion<DataCollectionConstants.DataTypes>(1, DataCollectionSettingsXml.Constants.V0001.ReportTypesToSend, AtomicReader.ReadAsEnum<DataCollectionConstants.DataTypes>, AtomicBuilder.BuildAsIs));

		public int PauseReportingThreshold
		{
			get { return _pauseReportingThreshold; }
			set { Set(() => PauseReportingThreshold, ref _pauseReportingThreshold, value); }
		}
		private int _pauseReportingThreshold = PauseReportingThresholdDefault;

		public static readonly int PauseReportingThresholdDefault = 5;
		/// <summary>
		/// Stored as a plain integer with the default 5. Nothing in this class bounds the range.
		/// </summary>
		public static readonly AtomicElement<int> PauseReportingThresholdElement = new AtomicElement<int>(nameof(_pauseReportingThreshold), PauseReportingThresholdDefault,
			new AtomicVersion<int>(1, DataCollectionSettingsXml.Constants.V0001.PauseReportingThreshold, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

		public bool UseTestServer
		{
			get { return _useTestServer; }
			set { Set(() => UseTestServer, ref _useTestServer, value); }
		}
		private bool _useTestServer = UseTestServerDefault;

		public static readonly bool UseTestServerDefault = false;
		public static readonly AtomicElement<bool> UseTestServerElement = new AtomicElement<bool>(nameof(_useTestServer), UseTestServerDefault,
			new AtomicVersion<bool>(1, DataCollectionSettingsXml.Constants.V0001.UseTestServer, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

		public string TestServerUrl
		{
			get { return _testServerUrl; }
			set { Set(() => TestServerUrl, ref _testServerUrl, value); }
		}

		public static readonly string TestServerUrlDefault = "localhost:5001";
		public static readonly AtomicElement<string> TestServerUrlElement = new AtomicElement<string>(nameof(_testServerUrl), TestServerUrlDefault,
			new AtomicVersion<string>(1, DataCollectionSettingsXml.Constants.V0001.TestServerUrl, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));
		/// <summary>
		/// This instance field initializer reads TestServerUrlDefault. Static fields are
		/// initialized before any instance exists, so this field's position after the element does
		/// not matter.
		/// </summary>
		private string _testServerUrl = TestServerUrlDefault;

		public int DataCollectionTimerInterval
		{
			get { return _dataCollectionTimerInterval; }
			set
			{
				// As with the master switch, the change event follows Set, so listeners can pick
				// up the new interval straight away.
				Set(() => DataCollectionTimerInterval, ref _dataCollectionTimerInterval, value);
				DataCollectionSettingsChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		private int _dataCollectionTimerInterval = DataCollectionTimerIntervalDefault;

		public static readonly int DataCollectionTimerIntervalDefault = 60;
		/// <summary>
		/// This element carries the _dataCollectionTimerInterval field under the
		/// DataCollectionTimerInterval XML constant, with the default 60.
		/// </summary>
		public static readonly AtomicElement<int> JobSummaryTimerIntervalElement = new AtomicElement<int>(nameof(_dataCollectionTimerInterval), DataCollectionTimerIntervalDefault,
			new AtomicVersion<int>(1, DataCollectionSettingsXml.Constants.V0001.DataCollectionTimerInterval, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

		public int JobSummaryUploadInterval
		{
			get { return _jobSummaryUploadInterval; }
			set
			{
				Set(() => JobSummaryUploadInterval, ref _jobSummaryUploadInterval, value);
				DataCollectionSettingsChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		private int _jobSummaryUploadInterval = JobSummaryUploadIntervalDefault;

		/// <summary>
		/// The default is 1440. Like the other intervals here, it is stored as an unvalidated
		/// integer, so zero or negative values pass through.
		/// </summary>
		public static readonly int JobSummaryUploadIntervalDefault = 1440;
		public static readonly AtomicElement<int> JobSummaryUploadIntervalElement = new AtomicElement<int>(nameof(_jobSummaryUploadInterval), JobSummaryUploadIntervalDefault,
			new AtomicVersion<int>(1, DataCollectionSettingsXml.Constants.V0001.JobSummaryUploadInterval, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

		public DateTime LastJobSummaryUploadTime
		{
			get { return _lastJobSummaryUploadTime; }
			set { Set(() => LastJobSummaryUploadTime, ref _lastJobSummaryUploadTime, value); }
		}
		private DateTime _lastJobSummaryUploadTime = LastJobSummaryUploadTimeDefault;

		/// <summary>
		/// DateTime.MinValue is earlier than every other DateTime value, so an unset timestamp
		/// compares as before any recorded time.
		/// </summary>
		public static readonly DateTime LastJobSummaryUploadTimeDefault = DateTime.MinValue;
		public static readonly AtomicElement<DateTime> LastJobSummaryUploadTimeElement = new AtomicElement<DateTime>(nameof(_lastJobSummaryUploadTime), LastJobSummaryUploadTimeDefault,
			new AtomicVersion<DateTime>(1, DataCollectionSettingsXml.Constants.V0001.LastJobSummaryUploadTime, AtomicReader.ReadAsDateTime, AtomicBuilder.BuildAsIs));

		public DateTime LastDataCollectionQueryTime
		{
			get { return _lastDataCollectionQueryTime; }
			set { Set(() => LastDataCollectionQueryTime, ref _lastDataCollectionQueryTime, value); }
		}
		private DateTime _lastDataCollectionQueryTime = LastDataCollectionQueryTimeDefault;

		public static readonly DateTime LastDataCollectionQueryTimeDefault = DateTime.MinValue;
		public static readonly AtomicElement<DateTime> LastDataCollectionQueryTimeElement = new AtomicElement<DateTime>(nameof(_lastDataCollectionQueryTime), LastDataCollectionQueryTimeDefault,
			new AtomicVersion<DateTime>(1, DataCollectionSettingsXml.Constants.V0001.LastDataCollectionQueryTime, AtomicReader.ReadAsDateTime, AtomicBuilder.BuildAsIs));

		public DateTime PauseDataCollectionUntil
		{
			get { return _pauseDataCollectionUntil; }
			set { Set(() => PauseDataCollectionUntil, ref _pauseDataCollectionUntil, value); }
		}
		private DateTime _pauseDataCollectionUntil = PauseDataCollectionUntilDefault;

		/// <summary>
		/// With the MinValue default, the time check in ReportTypeIsEnabled passes immediately, so
		/// no pause is in effect until a later time is assigned.
		/// </summary>
		public static readonly DateTime PauseDataCollectionUntilDefault = DateTime.MinValue;
		public static readonly AtomicElement<DateTime> PauseDataCollectionUntilElement = new AtomicElement<DateTime>(nameof(_pauseDataCollectionUntil), PauseDataCollectionUntilDefault,
			new AtomicVersion<DateTime>(1, DataCollectionSettingsXml.Constants.V0001.PauseDataCollectionUntil, AtomicReader.ReadAsDateTime, AtomicBuilder.BuildAsIs));

		/// <summary>
		/// Only Set runs for this property and for the timestamps below, so changing them does not
		/// raise DataCollectionSettingsChanged.
		/// </summary>
		public string LastSoftwareInfoHash
		{
			get { return _lastSoftwareInfoHash; }
			set { Set(() => LastSoftwareInfoHash, ref _lastSoftwareInfoHash, value); }
		}
		private string _lastSoftwareInfoHash = LastSoftwareInfoHashDefault;

		public static readonly string LastSoftwareInfoHashDefault = "";
		public static readonly AtomicElement<string> LastSoftwareInfoHashElement = new AtomicElement<string>(nameof(_lastSoftwareInfoHash), LastSoftwareInfoHashDefault,
			new AtomicVersion<string>(1, DataCollectionSettingsXml.Constants.V0001.LastSoftwareInfoHash, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs));

		public int ClientSnapshotUploadInterval
		{
			get { return _clientSnapshotUploadInterval; }
			set { Set(() => ClientSnapshotUploadInterval, ref _clientSnapshotUploadInterval, value); }
		}
		private int _clientSnapshotUploadInterval = ClientSnapshotUploadIntervalDefault;

		public readonly static int ClientSnapshotUploadIntervalDefault = 30;
		/// <summary>
		/// Serialized through the same version 1 pattern as the other intervals, read with
		/// AtomicReader.ReadAsInteger.
		/// </summary>
		public readonly static AtomicElement<int> ClientSnapshotUploadIntervalElement = new AtomicElement<int>(nameof(_clientSnapshotUploadInterval), ClientSnapshotUploadIntervalDefault,
			new AtomicVersion<int>(1, DataCollectionSettingsXml.Constants.V0001.ClientSnapshotUploadInterval, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs));

		public DateTime LastClientSnapshotUploadTime
		{
			get { return _lastClientSnapshotUploadTime; }
			set { Set(() => LastClientSnapshotUploadTime, ref _lastClientSnapshotUploadTime, value); }
		}
		private DateTime _lastClientSnapshotUploadTime = LastClientSnapshotUploadTimeDefault;

		public static readonly DateTime LastClientSnapshotUploadTimeDefault = DateTime.MinValue;
		/// <summary>
		/// The last client snapshot time is read back with ReadAsDateTime, the same way as the
		/// other timestamps in this class.
		/// </summary>
		public static readonly AtomicElement<DateTime> LastClientSnapshotUploadTimeElement = new AtomicElement<DateTime>(nameof(_lastClientSnapshotUploadTime), LastClientSnapshotUploadTimeDefault,
			new AtomicVersion<DateTime>(1, DataCollectionSettingsXml.Constants.V0001.LastClientSnapshotUploadTime, AtomicReader.ReadAsDateTime, AtomicBuilder.BuildAsIs));
	}
}
