/*
 * Holder that carries a GDI+ bitmap together with a rendering canvas and a set of transformed
 * bounds, all set once by the constructor.
 */
using System.Drawing;
using Quaneren.Core.Geometry;

namespace Quaneren.Presentation.Core.Editors.Imaging
{
	public class BackgroundImageHelper
	{
		public BackgroundImageHelper(Bitmap bitmap, Quaneren.Presentation.Core.Rendering.Canvas canvas, RectangularBounds transformedBounds)
		{
			Bitmap = bitmap;
			Canvas = canvas;
			TransformedBounds = transformedBounds;
		}

		public Bitmap Bitmap { get; }
		public Quaneren.Presentation.Core.Rendering.Canvas Canvas { get; }

		public RectangularBounds TransformedBounds { get; }
	}
}
