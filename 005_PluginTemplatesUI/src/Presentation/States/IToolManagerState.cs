namespace Plugin.Templates.UI.Presentation.States
{
	using Tools;

	/// <summary>
	/// A state driven by a tool group manager, which the editor deactivates when the state ends
	/// early.
	/// </summary>
	public interface IToolManagerState
	{
		ToolGroupManager Manager { get; }
	}
}
