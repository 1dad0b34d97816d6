/*
 * Names the single snapping handle property, Point, valued zero.
 */
namespace Quaneren.Presentation.Core.VisualModel.Handles {
	public enum SnappingHandleProperty {
		Point
	}
}
