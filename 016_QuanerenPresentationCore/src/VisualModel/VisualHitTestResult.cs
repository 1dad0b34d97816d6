/*
 * Four hit-test outcomes, from Untestable (0) to Success (3).
 */
namespace Quaneren.Presentation.Core.VisualModel {
	public enum VisualHitTestResult {
		Untestable,
		OutOfBounds,
		InBounds,
		Success
	}
}
