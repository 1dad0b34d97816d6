using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	/// <summary>
	/// Base for creation inputs, holding the layer that receives the new entity.
	/// </summary>
	public abstract class CreationSource : VisualSource
	{
        protected CreationSource(EntityVisual visual, Core.Layer layer)
			: base(visual)
		{
            Layer = layer;
		}

        public Core.Layer Layer { get; private set; }
	}
}
