/*
 * Names the one handle property of a notch, Position, valued zero.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Notches {
	public enum NotchHandleProperty {
		Position
	}
}
