/*
 * Top-level heading for the import and export options, giving its localized title and the "Import"
 * image key.
 */
namespace Quaneren.PatternSmith.Preferences.Options.ImportExport
{

    public class Heading : OptionHeaderContext
    {
        public override string Header
        {
            get { return Properties.Resources.ImportExportHeader; }
        }

        public override string ImageName
        {
            get { return "Import"; }
        }
    }
}
