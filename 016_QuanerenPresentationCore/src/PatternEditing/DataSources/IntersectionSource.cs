/*
 * Adds an IsEnd flag to PointSource; Layer stays unset because the point-only base constructor is
 * used.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class IntersectionSource : PointSource
	{
		public IntersectionSource(EntityVisual visual, Point2d point, bool isEnd)
			: base(visual, point)
		{
			IsEnd = isEnd;
		}

		public bool IsEnd { get; private set; }
	}
}
