namespace Plugin.Templates.UI.TemplateEditing.VariableEditing
{
	/// <summary>
	/// Which kind of variable the variable editor is asked to edit: none (idle), a basic data
	/// variable, a complex (global) variable, or any kind.
	/// </summary>
	public enum VariableTypeRequested
	{
		None,
		Basic,
		Complex,
		Any
	}
}
