/*
 * Contract for usage and diagnostic data collection settings. It covers master and per-area
 * switches, which report kinds to send, upload intervals and last-upload times, a pause deadline
 * and an optional test server. An event is raised when these settings change.
 */
using System;

namespace Quaneren.Presentation.Core.Data
{
    public interface IDataCollectionSettings
    {
        bool EnableDataCollection { get; set; }
        bool EnableProjectDataCollection { get; set; }
        bool EnableNetworkDataCollection { get; set; }

        /// <summary>
        /// Takes the report types packed into an int, alongside the individual Send flags below.
        /// </summary>
        void SetReportTypesToSend(int reportTypes);

        bool SendCrashReports { get; set; }

        bool SendJobSummaryData { get; set; }

        bool SendFaultReports { get; set; }
        
        bool SendMachineUsage { get; set; }

        int PauseReportingThreshold { get; set; }
        
        bool UseTestServer { get; set; }
        
        string TestServerUrl { get; set; }

        int DataCollectionTimerInterval { get; set; }

        int JobSummaryUploadInterval { get; set; }

        DateTime LastJobSummaryUploadTime { get; set; }

        DateTime LastDataCollectionQueryTime { get; set; }

        event EventHandler DataCollectionSettingsChanged;
        
        DateTime PauseDataCollectionUntil { get; set; }
        
        string LastSoftwareInfoHash { get; set; }
        
        int ClientSnapshotUploadInterval { get; set; }
        
        DateTime LastClientSnapshotUploadTime { get; set; }
    }
}
