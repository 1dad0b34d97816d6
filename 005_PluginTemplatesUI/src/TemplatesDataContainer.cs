using Quaneren.Common.UI.Plugins;
using Plugin.Templates.UI.TemplateEditing;
using Plugin.Templates.UI.Settings;

namespace Plugin.Templates.UI
{
	/// <summary>
	/// Simple container to pass initialization data to the template edit dialog.
	/// </summary>
	public class TemplatesDataContainer
	{
		/// <summary>
		/// The constructor stores all three values as given, with no null checks; the dialog reads
		/// Settings for window position, both on setup and on close.
		/// </summary>
		public TemplatesDataContainer(ProjectInfo projectInfo, PluginDialogSettings dialogSettings, TemplatesSettings settings)
		{
			ProjectInfo = projectInfo;
			DialogSettings = dialogSettings;
			Settings = settings;
		}

		public ProjectInfo ProjectInfo { get; }

		public PluginDialogSettings DialogSettings { get; }

		public TemplatesSettings Settings { get; }
	}
}
