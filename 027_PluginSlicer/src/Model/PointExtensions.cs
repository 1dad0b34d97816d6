using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Plotting;

namespace Plugin.Slicer.Model
{
	internal static class PointExtensions
	{
		/// <summary>
		/// The layer that cuts the island at this point: that of the first island entity ending
		/// within 0.011 of it whose own layer, or seam layer when it has a seam, is on a Cut tool.
		/// Null when no cutting entity ends there.
		/// </summary>
		public static Layer CutLayerAtEndPoint(this Point2d point, IEnumerable<ContinuousEntity> island, ReadOnlyDictionary<Layer, ToolReference> toolReferences)
		{
			return island.Where(e => e.Start.IsWithinCircle(point, 0.011) || e.End.IsWithinCircle(point, 0.011))
			             .Select(e => e.HasSeam ? e.Seam.Layer : e.Layer)
			             .FirstOrDefault(l => l != null && toolReferences.TryGetValue(l, out var reference) && reference.ProcessType == ProcessType.Cut);
		}
	}
}
