/*
 * Supplies the title and icon name for the Project editor group; the header comes from the
 * localized ProjectEditor resource and the icon from the fixed name ps8.
 */
using Quaneren.PatternSmith.Properties;
using ApplicationResources = Quaneren.PatternSmith.Properties.Resources;

namespace Quaneren.PatternSmith.Preferences.Options.Project
{
    public class Heading : OptionHeaderContext
    {
        /****************************************************************************/
        public override string Header
        {
            get { return ApplicationResources.ProjectEditor; }
        }

        /****************************************************************************/
        public override string ImageName
        {
            get { return "ps8"; }
        }
    }
}
