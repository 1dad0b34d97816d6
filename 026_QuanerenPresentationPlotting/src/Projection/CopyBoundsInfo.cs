/*
 * Records each copy's horizontal extent, the minimum and maximum X of its bounds. A concurrent
 * list holds these records; it can be ordered by left edge and cleared of a copy's entries.
 */
using System;
using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Plotting.Projection
{
	public class CopyBoundsInfo
	{
		public CopyBoundsInfo(Guid copyId, RectangularBounds bounds)
		{
			CopyId = copyId;
			MinXBounds = bounds.Min.X;
			MaxXBounds = bounds.Max.X;
		}

		public Guid CopyId { get; }
		public double MinXBounds { get; }
		public double MaxXBounds { get; }
	}

	public class ConcurrentCopyBoundsList : ConcurrentList<CopyBoundsInfo>
	{
		public void SortByMinimumBounds()
		{
			// xBounds aren't unique, so add a copyId tiebreaker
			Sort((o1, o2) =>
			{
				// For example, two copies that both start at X 10 are ordered by their Guids,
				// which gives a stable order.
				var res = o1.MinXBounds.CompareTo(o2.MinXBounds);
				if (res == 0)
					res = o1.CopyId.CompareTo(o2.CopyId);
				return res;
			});
		}

		public bool Remove(Guid copyId)
		{
			// Removes every entry with that id and returns true if at least one was removed.
			var res = RemoveAll(m => m.CopyId == copyId);
			return res != 0;
		}
	}
}
