/*
 * Thirteen unlock modes, from NotUnlocked through checks, trial, activation, renewal, upgrade and
 * deactivation to DecryptionError.
 */
namespace Quaneren.Security
{
	public enum UnlockProcess
	{
		NotUnlocked,
		AbortOnFail,
		RegularCheck,
		TrialPeriod,
		RequestServerDate,
		UnlockWithLicenseFile,
		ValidateDate,
		ActivateUnlockWithKey,
		RenewUnlock,
		InitializeTrialPeriod,
		UpgradeUnlock,
		DeactivateUnlock,
		DecryptionError
	}
}
