using System;
using System.IO;
using System.Globalization;

using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;

namespace Quaneren.Vision
{
public static class VisionSystemConstants
{
        public static readonly string DataFolderName = "Vision";

        /// <summary>
        /// Read from the first line of ppi.txt in the data folder on every access, parsed with
        /// invariant culture. It falls back to 55 when the file is missing, empty, or not a number.
        /// </summary>
        public static double PixelsPerInch
        {
                get
                {
                        // The file is named ppi.txt even though the variable names say ppm.
                        string ppmPath = Path.Combine(PlugInDataPath, "ppi.txt");
                        if (File.Exists(ppmPath))
                        {
                                using (FileUtilities.OpenStreamResult file = FileUtilities.CallabexOpenStream(ppmPath))
                                using (StreamReader reader = new StreamReader(file.Stream))
                                {
                                        if (!reader.EndOfStream)
                                        {
                                                string ppmValue = reader.ReadLine();
                                                if (!string.IsNullOrEmpty(ppmValue)
                                                        && DoubleExtensions.TryParse(ppmValue, NumberFormatInfo.InvariantInfo, out double ppm))
                                                {
                                                        return ppm;
                                                }
                                        }
                                }
                        }
                        return 55d;
                }
        }

        /// <summary>
        /// Each access calls the directory-creation routine, so reading this property can create
        /// the folder.
        /// </summary>
        public static string PlugInDataPath => Constants.CreateQuanerenDataDirectory(DataFolderName);

        public static string CalibrationFolder => GetAppModulePath("Calibration");

        // Hard coded because some parts of Quaneren hard code the path.  Ex CreateCalibrationWithoutCircles
        public static string CalibrationImagePath => Path.Combine(CalibrationFolder, "calibration.jpg");

        // Hard coded because some parts of Quaneren hard code the path.  Ex CreateCalibrationWithoutCircles
        public static string MissingCirclesImagePath => Path.Combine(CalibrationFolder, "calibration-circles.jpg");

        // Hard coded because some parts of Quaneren hard code the path.  Ex CreateCalibrationWithoutCircles
        public static string MissingMarkersImagePath => Path.Combine(CalibrationFolder, "calibration-markers.jpg");

        // Hard coded because some parts of Quaneren hard code the path.  Ex CreateCalibrationWithoutCircles
        public static string MarkerConfirmationImagePath => Path.Combine(CalibrationFolder, "marker_confirmation.jpg");

        // Hard coded because some parts of Quaneren hard code the path.  Ex CreateCalibrationWithoutCircles
        public static string SystemTransformFileName => "system-transform.txt";
        public static string SystemTransformPath => Path.Combine(CalibrationFolder, SystemTransformFileName);

        /// <summary>
        ///  Returns a path 'root'/Vision/'module'.  Creates that folder if it doesn't exist
        /// </summary>
        /// <param name="module"> The name of the folder (module) within the root Vision folder. </param>
        private static string GetAppModulePath(string module)
        {
                // If the subfolder cannot be created, the root Vision folder is returned instead.
                // Calibration files then land in the root, under the same file names.
                try
                {
                        string path = Path.Combine(PlugInDataPath, module);
                        CommonFolderAccess.CreateAppDataFolder(path);
                        return path;
                }
                catch (Exception)
                {
                        return PlugInDataPath;
                }
        }

        public static void CreateVisionDataDirectories()
        {
                Constants.CreateQuanerenDataDirectory(DataFolderName);
        }
}
}
