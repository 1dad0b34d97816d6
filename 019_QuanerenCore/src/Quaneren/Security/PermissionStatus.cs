/*
 * Unlocked, followed by eight failure outcomes ranging from clock, network and subscription
 * problems to a load failure.
 */
namespace Quaneren.Security
{
    public enum PermissionStatus
    {
        Unlocked,
        InvalidSystemClock,
        UnableToConnectToInternet,
        AppSubscriptionExpired,
        DecryptionError,
        FipsEnabledDecryptionError,
        WrongProductVersion,
        InvalidComputer,
        UnableToLoad
    }
}
