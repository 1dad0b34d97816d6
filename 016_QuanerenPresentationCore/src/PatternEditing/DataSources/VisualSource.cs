/*
 * Base for the visual-based sources here, holding one EntityVisual that may be null.
 */
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class VisualSource
	{
		public VisualSource(EntityVisual visual)
		{
			Visual = visual;
		}

		public EntityVisual Visual { get; private set; }
	}
}
