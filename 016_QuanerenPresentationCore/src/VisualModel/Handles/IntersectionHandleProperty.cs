/*
 * Names the single intersection handle property, Point, valued zero.
 */
namespace Quaneren.Presentation.Core.VisualModel.Handles {
	public enum IntersectionHandleProperty {
		Point
	}
}
