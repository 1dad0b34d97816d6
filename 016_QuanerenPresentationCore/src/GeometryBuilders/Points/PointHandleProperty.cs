/*
 * Names the two handle properties of a point: Center (0) and Radius (1).
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Points {
	public enum PointHandleProperty {
		Center,
		Radius
	}
}
