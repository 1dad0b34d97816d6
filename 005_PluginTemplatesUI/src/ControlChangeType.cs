namespace Plugin.Templates.UI
{
	/// <summary>
	/// What part of a control an edit replaced: its label offset only, its value (a dragged
	/// expander), or the whole control (its properties).
	/// </summary>
	public enum ControlChangeType
	{
		All,
		Offset,
		Value
	}
}
