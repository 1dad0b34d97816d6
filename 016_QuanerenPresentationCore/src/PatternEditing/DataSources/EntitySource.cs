/*
 * Carries an entity with its visual and, optionally, a point.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class EntitySource : VisualSource
	{
		/// <summary>
		/// Leaves Point unset, at the default for Point2d; the second constructor sets it.
		/// </summary>
		public EntitySource(EntityVisual visual, Entity entity)
			: base(visual)
		{
			Entity = entity;
		}

		public EntitySource(EntityVisual visual, Entity entity, Point2d point)
			: base(visual)
		{
			Entity = entity;
			Point = point;
		}
		
		public Entity Entity { get; private set; }
		public Point2d Point { get; private set; }
	}
}
