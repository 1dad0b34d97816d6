/*
 * Pairs an entity and its visual, taken from EntitySource, with a layer; Point stays unset because
 * the point-less base constructor is used.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class EntityLayerSource : EntitySource
	{
        public EntityLayerSource(EntityVisual visual, Entity entity, Quaneren.Core.Layer layer)
			: base(visual, entity)
		{
			Layer = layer;
		}

        public Quaneren.Core.Layer Layer { get; private set; }
	}
}
