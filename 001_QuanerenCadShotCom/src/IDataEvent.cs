/*
 * Dispatch source interface; clients sink DataEvent to receive PSXML when the window closes.
 */
using System.Runtime.InteropServices;

namespace Quaneren.CadShot.Com
{
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	[Guid("C3E7A1F4-6B2D-4E9A-8C15-7D3F2A9B0E56")]
	public interface IDataEvent
	{
		void DataEvent ( string data );
	}
}
