namespace Plugin.Templates.UI.TemplateEditing
{
	/// <summary>
	/// Marks the object that hosts a templates editing session (the templates window context).
	/// </summary>
	public interface ITemplatesEditingHost
	{
	}
}
