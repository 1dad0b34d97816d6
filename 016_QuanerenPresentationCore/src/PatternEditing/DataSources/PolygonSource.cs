/*
 * Describes a polygon to create: a center, a side count, and a length whose meaning is selected by
 * PolygonLengthMode.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class PolygonSource : CreationSource
	{
		/// <summary>
		/// Passes a null visual, so only the layer reaches CreationSource; the side count and
		/// length are not checked.
		/// </summary>
		public PolygonSource(Quaneren.Core.Layer layer, Point2d center, int numberOfSides, double length, PolygonLengthMode lengthMode)
            : base(null, layer)
		{
			Center = center;
			NumberOfSides = numberOfSides;
			Length = length;
			LengthMode = lengthMode;
		}

		public Point2d Center { get; private set; }
		public int NumberOfSides { get; private set; }
		public double Length { get; private set; }
		public PolygonLengthMode LengthMode { get; private set; }
	}
}
