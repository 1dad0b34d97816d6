namespace Plugin.Templates.UI.TemplateEditing.VariableEditing
{
	/// <summary>
	/// Which variable collection of the template changed: the basic data (the variables), the
	/// complex global variables (the parameters), or both.
	/// </summary>
	public enum VariableCollectionChangeType
	{
		Basic,
		Complex,
		Both,
		BasicData = Basic,
		Globals = Complex
	}
}
