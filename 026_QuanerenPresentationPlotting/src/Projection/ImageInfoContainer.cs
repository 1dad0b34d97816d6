/*
 * Immutable holder for an image's four edge positions and its horizontal and vertical pixels per
 * inch.
 */
namespace Quaneren.Presentation.Plotting.Projection
{
	public class ImageInfoContainer
	{
		/// <summary>
		/// Arguments come as bottom, top, left, right, all floats, so swapped arguments still
		/// compile.
		/// </summary>
		public ImageInfoContainer(float bottom, float top, float left, float right, float xPpi, float yPpi)
		{
			ImageBottomEdge = bottom;
			ImageTopEdge = top;
			ImageLeftEdge = left;
			ImageRightEdge = right;
			XPpi = xPpi;
			YPpi = yPpi;
		}

		public float ImageBottomEdge { get; }
		public float ImageTopEdge { get; }
		public float ImageLeftEdge { get; }
		public float ImageRightEdge { get; }
		public float XPpi { get; }
		public float YPpi { get; }
	}
}
