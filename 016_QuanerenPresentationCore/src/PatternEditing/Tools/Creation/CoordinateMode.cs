/*
 * Three coordinate entry modes: Absolute (0), Delta (1) and RelativePolar (2).
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation {
	public enum CoordinateMode {
		Absolute,
		Delta,
		RelativePolar
	}
}
