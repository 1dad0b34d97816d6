/*
 * Options page for importing settings. The view binds to SettingsSource, which always returns the
 * application-wide AppSettings.Default, and the header comes from shared resources.
 */
namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{
    using Quaneren.Presentation.Core.Data;
    using Quaneren.Presentation.Core.FileSystem;

    public class Import : OptionItemContext
    {
        public IPresentationSettingsSource SettingsSource
        {
            get { return AppSettings.Default; }
        }

        public override string Header
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.Import; }
        }
    }
}
