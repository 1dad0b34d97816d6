/*
 * Supplies the localized header and the image name "Editor" for the pattern editor heading.
 */
using Quaneren.PatternSmith.Properties;

namespace Quaneren.PatternSmith.Preferences.Options.Editor
{
    public class Heading : OptionHeaderContext
    {
        public override string Header => Resources.PatternEditor;
        public override string ImageName => "Editor";
    }
}
