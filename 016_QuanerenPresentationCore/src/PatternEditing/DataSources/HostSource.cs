/*
 * Adds an IToolHost to VisualSource; several sources here derive from it to reach the host.
 */
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class HostSource : VisualSource
	{
		public HostSource(EntityVisual visual, IToolHost host)
			: base(visual)
		{
			Host = host;
		}

		public IToolHost Host { get; private set; }
	}
}
