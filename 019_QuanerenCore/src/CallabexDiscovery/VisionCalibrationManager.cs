/*
 * Builds calibration file paths and acts on every YAML file in a calibration folder. The primary
 * device uses calibration.yaml, and each secondary device uses that name prefixed with its
 * IpAddressStr and a hyphen. GetCalibrationFiles supplies every top-level *.yaml file to the
 * backup, check and clear helpers, so primary and secondary files are handled together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quaneren.Core.IO;

namespace Quaneren.Core.CallabexDiscovery
{
    public class VisionCalibrationManager
    {
        public const string CalibrationFileName = "calibration.yaml";

        /// <summary>
        /// Returns null for a null or empty folder before the device is looked at.
        /// </summary>
        public static string GetMultiDeviceCalibrationFileName(string calibrationFolder, IVisionSystemDevice device)
        {
            if (string.IsNullOrEmpty(calibrationFolder))
            {
                return null;
            }

            string calibrationFileName;
            if (device != null)
            {
                // This is a secondary camera or projector.  Use the multi-device calibration file name.
                calibrationFileName = device.IpAddressStr + "-" + CalibrationFileName;
            }
            else
            {
                // We're setting up for the primary camera
                calibrationFileName = CalibrationFileName;
            }

            string calibrationPath = Path.Combine(calibrationFolder, calibrationFileName);

            return calibrationPath;
        }
        public static string GetSingleDeviceCalibrationFileName(string calibrationFolder)
        {
            if (string.IsNullOrEmpty(calibrationFolder))
            {
                return null;
            }

            string calibrationPath = Path.Combine(calibrationFolder, CalibrationFileName);

            return calibrationPath;
        }

        public static void BackupCalibrationFiles(string folderName)
        {
            // The list is taken before any move so the directory is not changed while it is being
            // enumerated; the moved files end in .bak and no longer match *.yaml.
            var calibrationFiles = GetCalibrationFiles(folderName).ToList();

            foreach (var fileName in calibrationFiles)
            {
                FileUtilities.MoveFile(fileName, fileName + ".bak", true);
            }
        }
        public static bool HasCalibrationFiles(string folderName)
        {
            return GetCalibrationFiles(folderName).Any();
        }
        /// <summary>
        /// Returns true for a folder with no YAML files, as All does on an empty sequence.
        /// </summary>
        public static bool TrueForAllCalibrations(string folderName, Func<string, bool> calibrationFileFunc)
        {
            return GetCalibrationFiles(folderName).All(fileName => calibrationFileFunc(fileName));
        }
        public static void ClearCalibrationFiles(string folderName)
        {
            foreach (var fileName in GetCalibrationFiles(folderName))
            {
                FileUtilities.DeleteFile(fileName);
            }
        }
        public static IEnumerable<string> GetCalibrationFiles(string folderName)
        {
            // Lazy and non-recursive; a folder that does not exist makes EnumerateFiles throw
            // DirectoryNotFoundException.
            return Directory.EnumerateFiles(folderName, "*.yaml", SearchOption.TopDirectoryOnly);
        }
    }
}
