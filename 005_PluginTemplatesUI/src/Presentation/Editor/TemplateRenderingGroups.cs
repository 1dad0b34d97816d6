namespace Plugin.Templates.UI.Presentation.Editor
{
	/// <summary>
	/// Specifies custom rendering groups for use within the editor.
	/// </summary>
	internal static class TemplateRenderingGroups
	{
		/// <summary>
		/// A specialized rendering group that prevents pattern visuals from being drawn.
		/// </summary>
		public static readonly object HiddenPattern = new();
	}
}
