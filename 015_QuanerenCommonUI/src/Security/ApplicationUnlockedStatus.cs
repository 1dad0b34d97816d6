/*
 * Enumerates unlock states, from fully unlocked through trial period to locked.
 */
namespace Quaneren.Common.UI.Security
{
    public enum ApplicationUnlockedStatus
    {
        Unlocked,
        UnlockedWithWarning,
        UnlockedInTrialPeriod,
        UnlockedInTrialPeriodWithWarning,
        Locked
    }
}
