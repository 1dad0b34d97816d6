/*
 * Options page whose only content is a localized header and access to the shared application
 * settings.
 */
using Quaneren.PatternSmith.Properties;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    public class Snapping : OptionItemContext
    {
        public override string Header => Resources.Snapping;

        public IPresentationSettingsSource SettingsSource => AppSettings.Default;
    }
}
