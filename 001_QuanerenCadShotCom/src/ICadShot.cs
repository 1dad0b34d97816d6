using System.Runtime.InteropServices;

namespace Quaneren.CadShot.Com
{
	[ComVisible(true)]
	public interface ICadShot
	{
		/// <summary>
		/// Blocks until the capture window is closed.
		/// </summary>
		void Run();
	}
}
