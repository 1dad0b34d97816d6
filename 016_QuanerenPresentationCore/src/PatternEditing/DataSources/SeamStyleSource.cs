/*
 * Carries the seam styles for the start and the end of a visual's entity.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class SeamStyleSource : VisualSource
	{
		/// <summary>
		/// Applies one style to both ends, so neither is null.
		/// </summary>
		public SeamStyleSource(EntityVisual visual, SeamStyle style)
			: base(visual)
		{
			StartStyle = style;
			EndStyle = style;
		}

		/// <summary>
		/// Either end may be null when only one side is given.
		/// </summary>
		public SeamStyleSource(EntityVisual visual, SeamStyle? startStyle, SeamStyle? endStyle)
			: base(visual)
		{
			StartStyle = startStyle;
			EndStyle = endStyle;
		}

		public SeamStyle? StartStyle { get; private set; }
		public SeamStyle? EndStyle { get; private set; }
	}
}
