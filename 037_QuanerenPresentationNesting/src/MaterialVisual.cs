/*
 * A material visual with no members of its own: its two constructors pass their arguments
 * unchanged to MaterialVisualBuilder, one building from a canvas, brushes, nest and bounds, the
 * other from an existing visual and a nest.
 */
using Quaneren.Core;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Nesting.Visuals;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Nesting
{
	public class MaterialVisual : MaterialVisualBuilder
	{
		public MaterialVisual(Canvas canvas, ProjectBrushes brushes, Nest nest, RectangularBounds bounds, bool isCurrentNest) : base(canvas, brushes, nest, bounds, isCurrentNest)
		{
		}

		public MaterialVisual(MaterialVisual visual, Nest nest) : base(visual, nest)
		{
		}
	}
}
