using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// The value of the enum is the number of days before the next query for updates. 
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum UpdateQueryFrequency
    {
        /// <summary>
        /// Descriptions are resource keys for the labels shown to the user.
        /// </summary>
        [Description("DailyLabel")]
        Daily = 1,
        [Description("WeeklyLabel")]
        Weekly = 7,
        [Description("Every2WeeksLabel")]
        Every2Weeks = 14
    }
}
