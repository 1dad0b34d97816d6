namespace Plugin.Templates.UI.TemplateEditing.Patterns
{
	/// <summary>
	/// The owner of the pattern images, told when one of them is picked.
	/// </summary>
	public interface IPatternManager
	{
		void SetSelectedPattern(PatternImage image);
	}
}
