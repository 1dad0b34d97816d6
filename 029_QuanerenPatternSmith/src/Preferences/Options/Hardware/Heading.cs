/*
 * Supplies the title and icon name for the Hardware group of the preferences dialog: the header
 * text comes from the localized Hardware resource and the icon is chosen by the fixed name
 * Controller.
 */
using Quaneren.PatternSmith.Properties;
using ApplicationResources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Preferences.Options.Hardware
{
    public class Heading : OptionHeaderContext
    {
        /****************************************************************************/
        public override string Header
        {
            get { return ApplicationResources.Hardware; }
        }

        /****************************************************************************/
        public override string ImageName
        {
            get { return "Controller"; }
        }
    }
}
