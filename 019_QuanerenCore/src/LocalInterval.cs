/*
 * Pairs a segment index with a parameter interval on that segment, and splits an interval that
 * runs between two segment-local positions into one piece per segment.
 */
using Quaneren.Core.Geometry;

using System.Collections.Generic;
using System.Diagnostics;

namespace Quaneren.Core
{
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	public struct LocalInterval
	{
		Interval<double> _I;

		int _i;

		public LocalInterval(int iSegment, Interval<double> I)
		{
			_i = iSegment;
			_I = I;
		}

		public Interval<double> Interval => _I;

		public int Segment => _i;

		/// <summary>
		/// When both positions share a segment, one piece is made by Clone with the two local T
		/// values. Otherwise the first segment runs from locA.T to 1.0, every segment strictly
		/// between gets 0.0 to 1.0, and the last runs from 0.0 to locB.T. For example, segments 2
		/// to 5 yield pieces on 2, 3, 4 and 5.
		/// </summary>
		public static IEnumerable<LocalInterval> Span(Interval<double> I, LocalT locA, LocalT locB)
		{
			if (locA.Segment != locB.Segment)
			{
				if (I.IsClosedA)
				{
					yield return new LocalInterval(locA.Segment, Interval<double>.Closed(locA.T, 1.0));
				}
				else
				{
					yield return new LocalInterval(locA.Segment, Interval<double>.OpenA(locA.T, 1.0));
				}

				for (int i = locA.Segment + 1; i < locB.Segment; i++)
				{
					yield return new LocalInterval(i, Interval<double>.OpenA(0.0, 1.0));
				}

				if (I.IsClosedB)
				{
					yield return new LocalInterval(locB.Segment, Interval<double>.OpenA(0.0, locB.T));
				}
				else
				{
					yield return new LocalInterval(locB.Segment, Interval<double>.Open(0.0, locB.T));
				}
			}
			else
			{
				Interval<double> i = I.Clone(locA.T, locB.T);
				yield return new LocalInterval(locA.Segment, i);
			}
		}
	}
}
