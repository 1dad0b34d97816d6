/*
 * Gives a notch distance as a Length (0) or a Percentage (1).
 */
namespace Quaneren.Presentation.Core.PatternEditing.Properties.Notches {
	public enum DistanceAs {
		Length,
		Percentage
	}
}
