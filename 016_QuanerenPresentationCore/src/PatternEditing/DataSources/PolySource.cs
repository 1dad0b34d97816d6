/*
 * Pairs a visual with a Poly2d held in the Poly property.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class PolySource : VisualSource
	{
		public PolySource(EntityVisual visual, Poly2d poly) : base(visual)
		{
			Poly = poly;
		}

		public Poly2d Poly { get; private set; }
	}
}
