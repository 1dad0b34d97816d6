/*
 * Names the single preview handle property, Point, valued zero.
 */
namespace Quaneren.Presentation.Core.VisualModel.Handles {
	public enum PreviewHandleProperty {
		Point
	}
}
