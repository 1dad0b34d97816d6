/*
 * Internal to this assembly, naming the two flip axes: Horizontal (0) and Vertical (1).
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Flip {
	internal enum FlipDirection {
		Horizontal,
		Vertical
	}
}
