/*
 * Adds a Notch to PointSource; Layer stays unset because the point-only base constructor is used.
 */
using Quaneren.Core.Entities.Notches;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class NotchPointSource : PointSource
	{
		public NotchPointSource(EntityVisual visual, Point2d point, Notch notch)
			: base(visual, point)
		{
			Notch = notch;
		}

		public Notch Notch { get; private set; }
	}
}
