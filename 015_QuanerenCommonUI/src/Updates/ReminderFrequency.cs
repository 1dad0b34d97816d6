/*
 * Each member carries a Description string, and the explicit values 0, 1, 7 and 14 match the day
 * counts in the names, with NextStart as zero.
 */
using System.ComponentModel;

namespace Quaneren.Common.UI.Updates
{
    public enum ReminderFrequency
    {
        [Description("RemindMeOnNextStart")]
        NextStart = 0,
        [Description("RemindMeTomorrow")]
        Tomorrow = 1,
        [Description("RemindMeIn1Week")]
        OneWeek = 7,
        [Description("RemindMeIn2Weeks")]
        TwoWeeks = 14
    }
}
