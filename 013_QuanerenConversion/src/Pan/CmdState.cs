/*
 * The three states EC_BASE, EC_INARGS and EC_ATEND, numbered 0 to 2.
 */
namespace Quaneren.Conversion.Pan
{
	public enum CmdState
	{
		EC_BASE,
		EC_INARGS,
		EC_ATEND
	}
}
