namespace Plugin.Templates.UI.Tools.Variables.Importing
{
	/// <summary>
	/// What to do with an imported variable whose name is taken: import it under a new name,
	/// let it replace the existing one (Overwrite, as the editor names it), or leave it out.
	/// </summary>
	public enum ConflictResolutionOperation
	{
		MakeNew,
		Replace,
		Skip,
		Overwrite = Replace
	}
}
