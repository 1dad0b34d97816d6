/*
 * Extends EntitySource with an IsSwapped flag for extend and trim input.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class EntityExtendTrimSource : EntitySource
	{
		private EntityExtendTrimSource(EntityVisual visual, Entity entity)
			: base(visual, entity)
		{
		}

		private EntityExtendTrimSource(EntityVisual visual, Entity entity, Point2d point)
			: base(visual, entity, point)
		{
		}

		/// <summary>
		/// The only public constructor; outside code must supply both a point and the swap flag to
		/// build one.
		/// </summary>
		public EntityExtendTrimSource(EntityVisual visual, Entity entity, Point2d point, bool isSwapped)
			: base(visual, entity, point)
		{
			IsSwapped = isSwapped;
		}

		public bool IsSwapped { get; private set; }
	}
}
