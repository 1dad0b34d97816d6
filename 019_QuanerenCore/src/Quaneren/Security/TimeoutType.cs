/*
 * Four network timeout levels, from not using the internet up to the regular timeout.
 */
namespace Quaneren.Security
{
	public enum TimeoutType
	{
		UseNoInternet,
		VeryShortTimeout,
		ShortTimeout,
		RegularTimeout
	}
}
