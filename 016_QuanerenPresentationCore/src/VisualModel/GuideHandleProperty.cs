/*
 * Names the single guide handle property, Point, valued zero.
 */
namespace Quaneren.Presentation.Core.VisualModel {
	public enum GuideHandleProperty {
		Point
	}
}
