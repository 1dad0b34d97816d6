/*
 * Holds one circle's position twice, as a pixel point and as a point in inches, both fixed at
 * construction.
 */
using Quaneren.Core.Geometry;

namespace Quaneren.Vision.ImageProcessing;

public class ImageCircleLocation
{
	public ImageCircleLocation( Point2d pixelLocation, Point2d inchesLocation )
	{
		PixelLocation = pixelLocation;
		InchesLocation = inchesLocation;
	}

	public Point2d PixelLocation { get; }

	public Point2d InchesLocation { get; }
}
