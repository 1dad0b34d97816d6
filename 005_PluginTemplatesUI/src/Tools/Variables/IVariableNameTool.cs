namespace Plugin.Templates.UI.Tools.Variables
{
	/// <summary>
	/// A tool whose control takes its value from a variable picked by name.
	/// </summary>
	public interface IVariableNameTool
	{
		string VariableName { get; set; }
	}
}
