/*
 * A render element with no resources, so both disposal overrides do nothing.
 */
namespace Quaneren.Presentation.Core.Rendering.Elements
{
	public class BypassElement : RenderElement
	{
		public override void Dispose()
		{
		}

		public override void DisposeAsReference()
		{
		}
	}
}
