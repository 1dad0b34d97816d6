/*
 * Signature of the Server's DataEvent event, carrying generated PSXML text.
 */
using System.Runtime.InteropServices;

namespace Quaneren.CadShot.Com
{
	[ComVisible(true)]
	public delegate void DataEventDelegate(string data);
}
