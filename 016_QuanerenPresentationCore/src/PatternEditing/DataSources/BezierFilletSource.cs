/*
 * Packages the input for a Bezier fillet: a clicked point and the entities involved, with no
 * radius, unlike ArcFilletSource.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class BezierFilletSource : VisualSource
	{
		public BezierFilletSource(EntityVisual visual, Point2d clickPoint, params Entity[] entities)
			: base(visual)
		{
			ClickPoint = clickPoint;
		    // Copies the params array into a read-only list; calling with no entities gives an
		    // empty list.
		    Entities = entities.ToList().AsReadOnly();
		}

		public Point2d ClickPoint { get; private set; }
		public ReadOnlyCollection<Entity> Entities { get; private set; }
	}
}
