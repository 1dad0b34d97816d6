/*
 * Holds text placement data: the layer, the text, the center, the height and the angle.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class TextSource : VisualSource
	{
		/// <summary>
		/// Passes a null visual, so Visual is null; unlike BarcodeSource, angle has no default.
		/// </summary>
		public TextSource(Quaneren.Core.Layer layer, string text, Point2d center, double height, double angle)
			: base(null)
		{
			Layer = layer;
			Text = text;
			Center = center;
			Height = height;
			Angle = angle;
		}

		public Quaneren.Core.Layer Layer { get; private set; }
		public string Text { get; private set; }
		public Point2d Center { get; private set; }
		public double Height { get; private set; }
		public double Angle { get; private set; }
	}
}
