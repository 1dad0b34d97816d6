/*
 * Dual COM interface through which clients call Run to open a modal window session.
 */
using System.Runtime.InteropServices;

namespace Quaneren.CadShot.Com
{
	[ComVisible(true)]
	[Guid("9D4B2C6A-3F1E-4C8B-A7D2-5E0F1B3C8A64")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ICadShot
	{
		void Run();
	}
}
