namespace Plugin.Templates.UI
{
	/// <summary>
	/// Where a multi-step tool is: nothing picked yet (None), waiting for its first pick (Initial)
	/// or for a following one (Subsequent). Selectors test visuals against it.
	/// </summary>
	public enum ToolState
	{
		None,
		Initial,
		Subsequent
	}
}
