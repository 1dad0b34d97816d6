/*
 * Packages the input for an arc fillet: the clicked point, the radius and the entities involved,
 * on top of the visual kept by VisualSource.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class ArcFilletSource : VisualSource
	{
		public ArcFilletSource(EntityVisual visual, Point2d clickPoint, double radius, params Entity[] entities)
			: base(visual)
		{
			ClickPoint = clickPoint;
			Radius = radius;
			// ToList snapshots the params array, so later changes to the caller's array are not
			// seen; a null array throws.
			Entities = entities.ToList().AsReadOnly();
		}

		public Point2d ClickPoint { get; private set; }
		public double Radius { get; private set; }
		public ReadOnlyCollection<Entity> Entities { get; private set; }
	}
}
