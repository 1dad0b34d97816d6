namespace Plugin.Templates.UI
{
	/// <summary>
	/// How a templates session ends: accepted (Done), accepted with pattern generation
	/// requested (Generate), or Cancel.
	/// </summary>
	public enum TemplatesFinalizationMode
	{
		Done,
		Generate,
		Cancel
	}
}
