using System.ComponentModel;
using static Quaneren.Core.Extensions;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Provides backup interval information.
    /// </summary>
    public enum BackupSchedule
    {
        /// <summary>
        /// Automatic backup is turned off.
        /// </summary>
        [Description("None")]
        None = 0,

        /// <summary>
        /// Backups should be performed daily.
        /// </summary>
        [Description("Daily")]
        Daily = 1,

        /// <summary>
        /// Backups should be performed weekly
        /// </summary>
        [Description("Weekly")]
        Weekly = 2
    }


    /// <summary>
    /// Provides backup age types.
    /// </summary>
    public enum BackupMaintenance
    {
        /// <summary>
        /// Old backups should not be removed.
        /// </summary>
        [Description("DoNotRemoveBackups")]
        DoNotRemove = 0,

        /// <summary>
        /// Old backups should be removed based on their age.
        /// </summary>
        [Description("RemoveBackupsOlderThan")]
        RemoveBasedOnAge = 1,

        /// <summary>
        /// Old backups should be removed based upon the number of available.
        /// </summary>
        [Description("RemoveOldestBackupExceeding")]
        RemoveBasedOnCount = 2
    }
}
