/*
 * Names five unlock operations: activate with key, deactivate, renew, upgrade and validate date.
 */
namespace Quaneren.Security
{
	public enum BackgroundCommand
	{
		ActivateUnlockWithKey,
		DeactivateUnlock,
		RenewUnlock,
		UpgradeUnlock,
		ValidateDate
	}
}
