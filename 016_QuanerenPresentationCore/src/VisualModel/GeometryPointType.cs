/*
 * Five point kinds on a geometry, ranging from Start (0) to Point (4).
 */
namespace Quaneren.Presentation.Core.VisualModel {
	public enum GeometryPointType {
		Start,
		Middle,
		End,
		Center,
		Point
	}
}
