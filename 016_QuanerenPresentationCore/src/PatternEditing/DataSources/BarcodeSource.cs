/*
 * Holds barcode placement data: the layer, the text, the center, the height, the rotation angle
 * and whether the text is printed too.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.PatternEditing.DataSources
{
	public class BarcodeSource : VisualSource
	{
		/// <summary>
		/// Passes a null visual to VisualSource, so Visual is null for every barcode source; angle
		/// is 0.0 when omitted.
		/// </summary>
		public BarcodeSource(Quaneren.Core.Layer layer, string text, Point2d center, double height, bool printWithText, double angle = 0.0)
			: base(null)
		{
			Layer = layer;
			Text = text;
			Center = center;
			Height = height;
			Angle = angle;
			PrintWithText = printWithText;
		}

		public Quaneren.Core.Layer Layer { get; private set; }
		public string Text { get; private set; }
		public Point2d Center { get; private set; }
		public double Height { get; private set; }
		public bool PrintWithText { get; private set; }
		public double Angle { get; private set; }
	}
}
