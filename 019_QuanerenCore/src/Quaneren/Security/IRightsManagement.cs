/*
 * Supplies byte-array unlock parameters for versions 4 and 5, with signing parameters only for
 * version 5, plus an unlock path and product id.
 */
namespace Quaneren.Security
{
	public interface IRightsManagement
	{
		byte[] Unlock4ObfuscationParameters { get; }
		byte[] Unlock4PublicUnlockParameters { get; }

		byte[] Unlock5ObfuscationParameters { get; }
		byte[] Unlock5PublicUnlockParameters { get; }
		byte[] Unlock5PublicSigningParameters { get; }

		string UnlockPath { get; }
		string UnlockProductId { get; }
	}
}
