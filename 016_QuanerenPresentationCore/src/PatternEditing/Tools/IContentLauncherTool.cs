namespace Quaneren.Presentation.Core.PatternEditing.Tools {
	/// <summary>
	/// Marks a tool that launches contextual content (the selector's launcher) for its handles.
	/// </summary>
	public interface IContentLauncherTool {
	}
}
