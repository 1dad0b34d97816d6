/*
 * Snapping rule for point handles. Whatever handle it is asked about, it reports the visual's
 * whole handle collection as impractical.
 */
using System.Collections.Generic;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.GeometryBuilders.Points
{
	public class PointHandleSnappingRule : GeometryHandleSnappingRule
	{
		public PointHandleSnappingRule(EntityVisual visual)
			: base(visual)
		{
		}

		public override IEnumerable<GeometryHandle> GetImpracticalHandles(GeometryHandle handle)
		{
			return Visual.Handles;
		}
	}
}
