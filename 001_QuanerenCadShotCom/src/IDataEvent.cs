using System.Runtime.InteropServices;

namespace Quaneren.CadShot.Com
{
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	public interface IDataEvent
	{
		/// <summary>
		/// Sent through IDispatch, so late-bound clients can receive the XML string.
		/// </summary>
		void DataEvent ( string data );
	}
}
