/*
 * Names the single snappable handle property, Point, valued zero.
 */
namespace Quaneren.Presentation.Core.VisualModel.Handles {
	public enum SnappableHandleProperty {
		Point
	}
}
