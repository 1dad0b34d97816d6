/*
 * Pairs a visual with a Transform2d and can produce a transformed entity from it.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class TransformSource : VisualSource
	{
		public TransformSource(EntityVisual visual, Transform2d transform)
			: base(visual)
		{
			Transform = transform;
		}

		/// <summary>
		/// Returns null when there is no visual; otherwise it applies Transform to the object
		/// returned by Clone, and subclasses may override it.
		/// </summary>
		public virtual Entity GetTransformedEntity()
		{
			if (Visual == null)
				return null;
			var entity = Visual.Entity.Clone();
			entity.Transform(Transform);
			return entity;
		}

		public Transform2d Transform { get; private set; }
	}
}
