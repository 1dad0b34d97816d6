using Plugin.Templates.UI.Settings;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    /// <summary>
    /// What the templates page shows: the template editor's settings object it was built around.
    /// </summary>
    public sealed class ViewViewContext
    {
        public ViewViewContext(TemplatesSettings settings)
        {
            Settings = settings;
        }

        public TemplatesSettings Settings { get; }
    }
}
