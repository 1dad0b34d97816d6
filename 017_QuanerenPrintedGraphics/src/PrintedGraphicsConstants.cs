/*
 * Builds file paths under the module's Graphics data folder: the table image read for circle
 * detection, and an exceptions text file. Each property read recomputes its path.
 */
using Quaneren.Core;
using System.IO;

namespace Quaneren.PrintedGraphics
{
    public static class PrintedGraphicsConstants
    {
        public const string HelpUrl = "https://help.vendor.example/docs/printshot/";
        public const string PlugInDataFolder = "Graphics";

        public static string PlugInDataPath
        {
            get { return Constants.QuanerenPatternSmithModuleDataPath(PlugInDataFolder, ""); }
        }

        public static string ImageFilePath
        { 
            get { return Path.Combine(PlugInDataPath, "table.jpg"); }
        }

        public static string ExceptionsFile
        {
            get { return Path.Combine(PlugInDataPath, "Exceptions.txt"); }
        }
    }
}
