/*
 * Supplies the title and icon name for the Plugins group of the preferences dialog; the header
 * comes from the localized Plugins resource and the icon from the fixed name Plugin.
 */
using Quaneren.PatternSmith.Properties;
using ApplicationResources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Preferences.Options.Plugins
{
    public class Heading : OptionHeaderContext
    {
        /****************************************************************************/
        public override string Header
        {
            get { return ApplicationResources.Plugins; }
        }

        /****************************************************************************/
        public override string ImageName
        {
            get { return "Plugin"; }
        }

    }
}
