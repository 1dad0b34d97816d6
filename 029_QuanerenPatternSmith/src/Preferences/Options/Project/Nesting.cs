/*
 * Nesting options page that exposes the project settings from AppSettings.Default for binding,
 * under the localized Nesting header. The same project settings object also backs the project
 * General page.
 */
using Quaneren.Presentation.Core.Data;
using Quaneren.PatternSmith.Properties;
using ApplicationResources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Preferences.Options.Project
{
    public class Nesting:OptionItemContext
    {
        /****************************************************************************/
        public IProjectSettingsSource Settings
        {
            get { return AppSettings.Default.ProjectSettings; }
        }

        public override string Header
        {
            get { return ApplicationResources.Nesting; }
        }
    }
}
