/*
 * Adds a GeometryHandle to PointSource; Layer stays unset because the point-only base constructor
 * is used.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class HandlePointSource : PointSource
	{
		public HandlePointSource(EntityVisual visual, Point2d point, GeometryHandle handle)
			: base(visual, point)
		{
			Handle = handle;
		}

		public GeometryHandle Handle { get; private set; }
	}
}
