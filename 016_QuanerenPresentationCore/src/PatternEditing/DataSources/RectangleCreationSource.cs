/*
 * Describes a rectangle to create on a layer from a start point, width, height and rotation; the
 * values are stored as passed, with no check on sign or size.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class RectangleCreationSource : CreationSource
	{
		public RectangleCreationSource(EntityVisual visual, Quaneren.Core.Layer layer, Point2d start, double width, double height, double rotation)
		: base(visual, layer)
		{
			Start = start;
			Width = width;
			Height = height;
			Rotation = rotation;
		}

		public Point2d Start { get; private set; }
		public double Width { get; private set; }
		public double Height { get; private set; }
		public double Rotation { get; private set; }
	}
}
