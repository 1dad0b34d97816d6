/*
 * Names a position as a segment index plus a parameter T local to that segment.
 */
using System.Diagnostics;

namespace Quaneren.Core
{
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	public struct LocalT
	{
		double _t;
		int _i;

		public LocalT(int i, double t)
		{
			_i = i;
			_t = t;
		}

		public double T => _t;

		public int Segment => _i;
	}
}
