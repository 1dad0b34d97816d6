/*
 * Four unlocked states, plain or trial, each with or without a warning, then Locked.
 */
namespace Quaneren.Security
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
