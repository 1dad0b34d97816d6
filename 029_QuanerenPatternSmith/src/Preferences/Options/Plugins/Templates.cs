/*
 * Options page for template libraries that pairs the templates settings with a view context built
 * from them.
 */
using Plugin.Templates.UI.Settings;
using Quaneren.PatternSmith.Properties;
using ApplicationResources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    // ViewModel to represent Template Libraries for the preference dialog

    public sealed class Templates : OptionItemContext
    {
        /****************************************************************************/
        public Templates()
        {
            // Built once from the settings instance current at construction. Because
            // SettingsSource rereads AppSettings.Default on each call, a later replacement of that
            // instance would not reach this context.
            OptionsViewContext = new ViewViewContext(SettingsSource);
        }

        /****************************************************************************/
        public override string Header
        {
            get { return ApplicationResources.Templates; }
        }

        /****************************************************************************/
        public TemplatesSettings SettingsSource
        {
            get { return AppSettings.Default.TemplatesSettings; }
        }

        /****************************************************************************/
        public ViewViewContext OptionsViewContext { get; }
    }
}
