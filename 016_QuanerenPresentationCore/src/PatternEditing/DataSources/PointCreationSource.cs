/*
 * Describes a point to create on a layer: a designator string, a center, a nonnegative radius and
 * a rotation.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class PointCreationSource : CreationSource
	{
		/// <summary>
		/// No argument is checked here; the values are stored as passed.
		/// </summary>
		public PointCreationSource(EntityVisual visual, Quaneren.Core.Layer layer, string designator, Point2d center, NonnegativeDouble radius, double rotation)
			: base(visual, layer)
		{
			Designator = designator;
			Center = center;
			Radius = radius;
			Rotation = rotation;
		}

		public string Designator { get; private set; }
		public Point2d Center { get; private set; }
		public NonnegativeDouble Radius { get; private set; }
		public double Rotation { get; private set; }
	}
}
