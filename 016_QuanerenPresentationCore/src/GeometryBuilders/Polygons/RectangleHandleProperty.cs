/*
 * Names three rectangle handle properties: Center (0), PointA (1) and PointB (2).
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Polygons
{
	public enum RectangleHandleProperty
	{
		Center,
		PointA,
		PointB
	}
}
