/*
 * Holds the user-settable switches for a PostScript import: which kinds of path to keep, and the
 * emulated device resolution. The Category, DisplayName and Description attributes group and label
 * each property for components that read them, such as a property grid. The importer hands the
 * object to the graphics it creates.
 */
using System.ComponentModel;
using System.Reflection;

namespace Quaneren.Conversion.PostScript
{
    [Obfuscation(Exclude = true)]
    public class PostScriptImportOptions
    {
        /// <summary>
        /// Every path kind starts switched on and the resolution starts at 1000 dots per inch, so a
        /// caller passing no options keeps everything.
        /// </summary>
        public PostScriptImportOptions()
        {
            IncludeAllPaths = true;
            IncludeClipPaths = true;
            IncludeStroke = true;
            IncludeFill = true;
            DeviceResolution = 1000;
        }

        [Category("Paths")]
        [DisplayName("Include All Paths")]
        [Description("Includes all paths found in the file.")]
        public bool IncludeAllPaths { get; set; }

        [Category("Paths")]
        [DisplayName("Include Clip Paths")]
        [Description("Includes clipping paths found in the file.")]
        public bool IncludeClipPaths { get; set; }

        [Category("Paths")]
        [DisplayName("Include Stroked Paths")]
        [Description("Includes paths that are stroked (drawn with a brush along the path) in the file.")]
        public bool IncludeStroke { get; set; }

        [Category("Paths")]
        [DisplayName("Include Filled Paths")]
        [Description("Include paths that are filled in the file.")]
        public bool IncludeFill { get; set; }

        [Category("Options")]
        [Description("Emulated device resolution in dots-per-inch. Some Postscript files change the quality of data based on the device resolution. " +
            "Generally higher resolution gives a better import.")]
        public double DeviceResolution { get; set; }
    }
}
