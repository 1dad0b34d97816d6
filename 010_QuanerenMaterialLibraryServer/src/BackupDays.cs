using System;
using static Quaneren.Core.Extensions;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Defines which days automatic backups should be performed.
    /// </summary>
    [Flags]
    public enum BackupDays
    {
        /// <summary>
        /// No days have been selected.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Automatic backups should be performed on Sunday.
        /// </summary>
        Sunday = 0x01,

        /// <summary>
        /// Automatic backups should be performed on Monday.
        /// </summary>
        Monday = 0x02,

        /// <summary>
        /// Automatic backups should be performed on Tuesday.
        /// </summary>
        Tuesday = 0x04,

        /// <summary>
        /// Automatic backups should be performed on Wednesday.
        /// </summary>
        Wednesday = 0x08,

        /// <summary>
        /// Automatic backups should be performed on Thursday.
        /// </summary>
        Thursday = 0x10,

        /// <summary>
        /// Automatic backups should be performed on Friday.
        /// </summary>
        Friday = 0x20,

        /// <summary>
        /// Automatic backups should be performed on Saturday.
        /// </summary>
        Saturday = 0x40,

        /// <summary>
        /// All of the previous.
        /// </summary>
        All = 0x7F
    }
}
