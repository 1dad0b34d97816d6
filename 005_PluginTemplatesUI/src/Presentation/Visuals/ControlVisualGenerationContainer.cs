/*
 * Holds the templates settings that are passed along when control visuals are generated.
 */
using Plugin.Templates.UI.Settings;

namespace Plugin.Templates.UI.Presentation.Visuals
{
    public class ControlVisualGenerationContainer
    {
        public ControlVisualGenerationContainer(TemplatesSettings settings)
        {
            Settings = settings;
        }

        public TemplatesSettings Settings { get; }
    }
}
