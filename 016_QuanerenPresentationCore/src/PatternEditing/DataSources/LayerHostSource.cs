/*
 * Adds a layer to HostSource, so a tool receives the visual, the tool host and the layer together.
 */
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class LayerHostSource : HostSource
	{
		public LayerHostSource(EntityVisual visual, IToolHost host, Quaneren.Core.Layer layer)
			: base(visual, host)
		{
			Layer = layer;
		}

		public Quaneren.Core.Layer Layer { get; private set; }
	}
}
