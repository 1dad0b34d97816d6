namespace Plugin.Templates.UI.TemplateEditing
{
	/// <summary>
	/// The host that applies the template variables to the patterns and tells whether they are
	/// applied to all of them.
	/// </summary>
	public interface IApplyVariables
	{
		bool AllPatternsVariablesApplied { get; }
	}
}
