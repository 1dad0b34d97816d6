using System;
using System.IO;

using Quaneren.Core.IO;

namespace Quaneren.Core
{
    public class Constants
    {
        /// <summary>
        /// Valid for the 'ZERO' versions on CadDecoder and PatternSmith to permit
        /// uploading of these versions for diagnostic purposes.
        /// </summary>
        public const int DevelopmentVersionNum = 0;

        /// <summary>
        /// Data recordings will automatically be deleted after this amount of time - although
        /// a user can still select to keep them between sessions. The maximum number of days someone
        /// can keep files.
        /// </summary>
        public const int DataCollectionFileCutoffAge = 60;

        // This paramter contains the app name and version for each versions of Quaneren.
        // We use this to keep our apps separate from each other, even when running on the same
        // system.
        public const string CurrentPatternSmithDataFolder = "PatternSmith11";

        // Here are the common folder values for both QuanerenCommonApplicationDataPath and
        // QuanerenCommonDocumentsPath.
        public const string QuanerenName = "Quaneren";
        public const string LogsFolder = "Logs";

        // For QuanerenData path below
        public const string UploadsFolder = "Uploads";

        // The GUI software CadShotVision is exactly that, it's the gui in a dump shell only svrCSV.exe does
        // anything partcularily useful.
        public const string CadShotVisionExeName = "CadShotVision";
        
        // The Material Library has three processes you need to worry about. The launcher isn't
        // considered primary and when you need to kill a MaterialLibrary.Launcher you should only be inspecting
        // the main window and only killing it from within there. 
        public static readonly string MaterialLibraryLauncherExe = "MaterialLibrary.Launcher.exe";
        public static readonly string MaterialLibraryServerExe = "MaterialLibrary.Server.exe";
        public static readonly string MaterialLibraryEditorExe = "MaterialLibrary.Editor.exe";

        public const string MaterialLibraryLauncherProcessName = "MaterialLibrary.Launcher";
        public const string MaterialLibraryServerProcessName = "MaterialLibrary.Server";
        public const string MaterialLibraryEditorProcessName = "MaterialLibrary.Editor";


        // Controller log files
        public const int ControllerLogFileSemaphoreTimeout = 30;

        // Typographic points in an inch, for turning heights in native units (inches) into font
        // sizes.
        public const double POINTS_PER_INCH = 72.0;

        /// <summary>
        /// This is the root, shared directory for all of the Quaneren programs, read/write/accessible by
        /// all users. This folder resides on the hard drive at C:/ProgramData/Quaneren
        /// </summary>
        public static string QuanerenCommonApplicationDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), QuanerenName);

        /// <summary>
        /// This is even higher root directory for all of the Quaneren programs, read/write/accessible by
        /// all users. This folder resides on the hard drive at C:/Users/Public/Documents/Quaneren
        /// </summary>
        public static string QuanerenCommonDocumentsPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), QuanerenName);

        /// <summary>
        /// This is the folder that normally contains the Quaneren logs.
        /// </summary>
        public static string QuanerenCommonLogPath =>
            Path.Combine(QuanerenCommonDocumentsPath, LogsFolder);

        /// <summary>
        /// This is the root directory for all of the PatternSmith pattern files, read/write/accessible by
        /// all users. This folder resides on the hard drive at C:/ProgramData/Quaneren/PatternSmith11
        /// </summary>
        public static string QuanerenPatternSmithDataPath =>
            Path.Combine(QuanerenCommonApplicationDataPath, CurrentPatternSmithDataFolder);

        /// <summary>
        /// This is the directory for all of the uploaded files, this is normally attached to a support ticket
        /// or email request.
        /// </summary>
        public static string QuanerenUploadsPath =>
            Path.Combine(QuanerenPatternSmithDataPath, UploadsFolder);

        /// <summary>
        /// The machine controller normally creates a set of log files when it is connected to a machine.
        /// We do two things with this data each time PatternSmith is connected - we retrieve the data
        /// ourselves and write it our own, and we check for a semaphore file that can be generated to have
        /// the data again. The semaphore has two effects - we regenerate the files and we open some Notepad.exe
        /// windows show the data can be copied and pasted. This is now on the read list.
        /// </summary>
        public static string ControllerLogFileSemaphoreFilePath =>
            Path.Combine(QuanerenPatternSmithDataPath, "ReadLogFilesFromControllerSemaphore.txt");

        /// <summary>
        /// Verify the directory structures for PatternSmith. If this fails retrieving the paths in
        /// here will become a problem. Only call this function at the initial start of the program.
        /// </summary>
        public static void CreatePatternSmithDataDirectories()
        {
            // Creates the data folder and the log folder; the other path properties here do not
            // create anything themselves.
            CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonApplicationData, QuanerenName, CurrentPatternSmithDataFolder, "", "");
            CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonDocuments, QuanerenName, LogsFolder, "", "");
        }

        /// <summary>
        /// Verify the directory structures for all Quaneren products. Normally you should just pass this
        /// zero length, however if you want the root Quaneren folder in Program Data then you can pass
        /// it "".
        /// </summary>
        public static string CreateQuanerenDataDirectory(string productName = "")
        {
            return CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonApplicationData, QuanerenName, productName, "", "");
        }

        /// <summary>
        /// Verify the directory structures all managed inside 
        /// "C:/ProgramData/Quaneren/<<productName>>/". This is used when PatternForge requests
        /// to save settings there. This is mirrored in Pearl Decoder as well.
        /// </summary>
        public static string CreateProductDataDirectory(string productName, string moduleName, string subModuleName = "")
        {
            return CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonApplicationData, QuanerenName, productName, moduleName, subModuleName);
        }

        /// <summary>
        /// Verify the directory structures. This normally exists since it was verified
        /// at startup. Return a folder regardless if we verified it the second time or
        /// not.
        /// </summary>
        public static string QuanerenPatternSmithModuleDataPath(string pluginName, string moduleName = "")
        {
            try
            {
                // If folder creation fails, the fallback returns the nearest existing parent
                // folder, and as a last resort the common documents folder, so this never throws.
                return CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonApplicationData, QuanerenName, CurrentPatternSmithDataFolder, pluginName, moduleName);
            }
            catch (Exception)
            {
                if (Directory.Exists(QuanerenPatternSmithDataPath))
                    return QuanerenPatternSmithDataPath;

                if (Directory.Exists(QuanerenCommonApplicationDataPath))
                    return QuanerenCommonApplicationDataPath;

                return (Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments));
            }
        }
    }
}
