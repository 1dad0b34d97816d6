/*
 * Chooses between the staging host and the live host for unlock requests.
 */
namespace Quaneren.Security
{
	public enum UnlockHost
	{
		UseStagingHost,		
		UseLiveHost
	}
}
