/*
 * Extends PointSource with a nonnegative radius, using its layer constructor so Point holds the
 * center; the class is internal to this assembly.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	class CircleToPointSource : PointSource
	{
		public CircleToPointSource(EntityVisual visual, Quaneren.Core.Layer layer, Point2d center, NonnegativeDouble radius)
			: base(visual, layer, center)
		{
			Radius = radius;
		}
		
		public NonnegativeDouble Radius
		{
			get;
			private set;
		}
	}
}
