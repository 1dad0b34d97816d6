/*
 * Names the single interactive handle property, Point, valued zero.
 */
namespace Quaneren.Presentation.Core.VisualModel.Handles {
	public enum InteractiveHandleProperty {
		Point
	}
}
