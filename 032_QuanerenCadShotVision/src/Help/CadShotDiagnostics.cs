/*
 * Packs this application's data, calibration, engine, log and temp folders into a diagnostics zip,
 * then adds vision-system information. Each folder goes under an archive path rooted at a
 * ProgramData folder.
 */
using Quaneren.Common.UI.About.Diagnostics;
using Quaneren.CadShotVision.Composition;
using Quaneren.CadShotVision.Properties;
using Quaneren.Vision;
using System.IO;
using System.IO.Compression;

namespace Quaneren.CadShotVision.Help
{
    public sealed class CadShotDiagnostics : Diagnostics
    {
        /// <summary>
        /// Root of every destination path inside the archive, so the archived folders keep one
        /// shared top-level layout.
        /// </summary>
        private const string ProgramDataFolderName = "ProgramData";

        protected override string ProductName
        {
            get { return Resources.CadShot; }
        }

        /// <summary>
        /// The base class calls this with the archive it is building. Each source folder is mapped
        /// to a destination path; for example, the logs folder lands under
        /// ProgramData/&lt;ApplicationNameWithVersion&gt;/Logs.
        /// </summary>
        protected override void AddDiagnosticData(ZipArchive zip, bool isClosing)
        {
            AddDirectoryToArchive(zip, ApplicationContainer.ApplicationDataPath, Path.Combine(ProgramDataFolderName, ApplicationContainer.ApplicationNameWithVersion));
            AddDirectoryToArchive(zip, VisionSystemConstants.CalibrationFolder, Path.Combine(ProgramDataFolderName, VisionSystemConstants.DataFolderName, "Calibration"));
            AddDirectoryToArchive(zip, ApplicationContainer.EnginePath, Path.Combine(ProgramDataFolderName, ApplicationContainer.ApplicationNameWithVersion, "Engine"));
            AddDirectoryToArchive(zip, ApplicationContainer.LogsPath, Path.Combine(ProgramDataFolderName, ApplicationContainer.ApplicationNameWithVersion, "Logs"));
            AddDirectoryToArchive(zip, ApplicationContainer.TempPath, Path.Combine(ProgramDataFolderName, ApplicationContainer.ApplicationNameWithVersion, "Temp"));
            // Vision-system details are added last and are given the application data path.
            VisionSystemUtility.GatherVisionSystemInformation(zip, ApplicationContainer.ApplicationDataPath);
        }
    }
}
