/*
 * Snapping choices, with None as the default zero value, then Handle and Entity.
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools {
	public enum SnappingScheme {
		None,
		Handle,
		Entity
	}
}
