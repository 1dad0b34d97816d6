/*
 * Adds a single boolean Flag to TransformSource; what it means is left to the tool that reads it.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class FlagTransformSource : TransformSource
	{
		public FlagTransformSource(EntityVisual visual, Transform2d transform, bool flag)
			: base(visual, transform)
		{
			Flag = flag;
		}

		public bool Flag { get; private set; }
	}
}
