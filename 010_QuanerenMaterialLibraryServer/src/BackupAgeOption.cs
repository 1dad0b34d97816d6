using System.ComponentModel;
using static Quaneren.Core.Extensions;

namespace Quaneren.MaterialLibrary.Server
{
    /// <summary>
    /// Provides backup age options.
    /// </summary>
    public enum BackupAgeOption
    {
        /// <summary>
        /// The age should be measured in days.
        /// </summary>
        [Description("Days")]
        Days = 0,

        /// <summary>
        /// The age should be measured in weeks.
        /// </summary>
        [Description("Weeks")]
        Weeks = 1
    }
}
