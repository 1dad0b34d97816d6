/*
 * Names the single text handle property, Center, with underlying value zero.
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Texts {
	public enum TextHandleProperty {
		Center
	}
}
