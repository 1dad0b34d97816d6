/*
 * Adds an integer index to PointSource; Layer stays unset because the point-only base constructor
 * is used.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class IndexedPointSource : PointSource
	{
		public IndexedPointSource(EntityVisual visual, Point2d point, int index)
			: base(visual, point)
		{
			Index = index;
		}

		public int Index { get; private set; }
	}
}
