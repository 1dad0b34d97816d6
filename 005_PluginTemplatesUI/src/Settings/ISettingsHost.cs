namespace Plugin.Templates.UI.Settings
{
	/// <summary>
	/// An object that carries the templates settings for its views.
	/// </summary>
	public interface ISettingsHost
	{
		TemplatesSettings SettingsSource { get; }
	}
}
