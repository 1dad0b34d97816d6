namespace Plugin.Templates.UI.TemplateEditing
{
	/// <summary>
	/// Whether the engine run applied the variables to the patterns (Forward) or reverted them.
	/// </summary>
	public enum EngineDirection
	{
		Applying,
		Reverting,
		Forward = Applying
	}
}
