/*
 * Names the two font handle properties: Center (0) and Corner (1).
 */
namespace Quaneren.Presentation.Core.GeometryBuilders.Texts {
	public enum FontHandleProperty {
		Center,
		Corner
	}
}
