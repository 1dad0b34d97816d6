/*
 * Two seam corner handle properties: Ring (0) and Dot (1).
 */
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Selectors.Seam {
	public enum SeamCornerHandleProperty {
		Ring,
		Dot
	}
}
