namespace Plugin.Templates.UI.Presentation.States
{
	/// <summary>
	/// Marks a state in which a tool is using the editor, so the engine, pattern selection and
	/// other tools wait until it ends.
	/// </summary>
	public interface IEditorInUseState
	{
	}
}
