/*
 * Abstract base for creation inputs; it adds the target layer to the visual kept by VisualSource.
 */
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public abstract class CreationSource : VisualSource
	{
        protected CreationSource(EntityVisual visual, Quaneren.Core.Layer layer)
			: base(visual)
		{
            Layer = layer;
		}

        public Quaneren.Core.Layer Layer { get; private set; }
	}
}
