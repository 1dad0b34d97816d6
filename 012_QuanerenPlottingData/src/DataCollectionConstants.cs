using System;

namespace Quaneren.Plotting.Data
{
    public static  class DataCollectionConstants
    {
        public const string PausesKey = "pauses";
        public const string CurrentPlotterFileName = "current-plotter-name.txt";

        /// <summary>
        /// Each type occupies its own bit, so types combine with bitwise OR; All sets every
        /// non-sign bit, covering types added later up to bit 30.
        /// </summary>
        [Flags]
        public enum DataTypes
        {
            EStops = 1,
            JobSummaries = 1 << 1,
            Exceptions = 1 << 2,
            MachineUsage = 1 << 3,
            /// <summary>
            /// AllExceptDiagnosticFile subtracts this bit from All, which works only because All
            /// has it set.
            /// </summary>
            DiagnosticFile = 1 << 4,
            ClientSnapshot = 1 << 5,
            /// <summary>
            /// The names the settings use for the same bits.
            /// </summary>
            FaultReporting = EStops,
            JobSummaryData = JobSummaries,
            CrashReporting = Exceptions,
            MachineUsageData = MachineUsage,
            /// <summary>
            /// Maximum integer value
            /// </summary>
            All = 2147483647,
            /// <summary>
            /// All but the diagnostic file
            /// </summary>
            AllExceptDiagnosticFile = All - DiagnosticFile,
        }
    }
}
