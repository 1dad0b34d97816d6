/*
 * Builds the file-system locations the plug-in reads and writes, all under the module data path
 * for the HideShot folder name. It also holds a help link and the tolerance used when thinning
 * perimeters.
 */
using System.IO;
using Quaneren.Core;
using Quaneren.Presentation.Core;

namespace Plugin.HideShot
{
    public static class HideShotConstants
    {
        /// <summary>
        /// Gets the name of the PlugIn data folder
        /// </summary>
        public static readonly string PlugInDataFolder = "HideShot";

        /// <summary>
        /// Expression-bodied, so the path is recomputed on each access and follows whatever the
        /// module data call returns at that moment.
        /// </summary>
        public static string PlugInDataPath => Quaneren.Core.Constants.QuanerenPatternSmithModuleDataPath(PlugInDataFolder, "");

        public static string ExceptionsFile => Path.Combine(PlugInDataPath,"Exceptions.txt");
        public static string TempImageFileName => Path.Combine(PlugInDataPath, "temp.jpg");
        /// <summary>
        /// Resolved through the same module data call with the subfolder name, rather than by
        /// combining onto PlugInDataPath.
        /// </summary>
        public static string PaintingDataFolder => Quaneren.Core.Constants.QuanerenPatternSmithModuleDataPath(Path.Combine(PlugInDataFolder, "Painting"), "");
        public static string LayeredImagePath => Path.Combine(PaintingDataFolder, "layered.jpg");

        public const string HelpUrl = @"https://help.quaneren.com/docs/hideshot/";

        /// <summary>
        /// Tolerance used when thinning perimeters, in points.
        /// </summary>
        internal const double PerimeterThinningTolerance = 0.25d;
    }
}
