/*
 * Carries a point for a visual and, optionally, a layer.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class PointSource : VisualSource
	{
		public PointSource(EntityVisual visual, Point2d point)
			: base(visual)
		{
			Point = point;
		}

		/// <summary>
		/// Chains to the point-only constructor first, then sets Layer; sources built with the
		/// other constructor leave Layer unset.
		/// </summary>
		public PointSource(EntityVisual visual, Quaneren.Core.Layer layer, Point2d point)
			: this(visual, point)
		{
			Layer = layer;
		}

		public Quaneren.Core.Layer Layer { get; private set; }
		public Point2d Point { get; private set; }
	}
}
