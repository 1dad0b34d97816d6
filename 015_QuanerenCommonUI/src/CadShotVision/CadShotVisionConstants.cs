/*
 * Names and paths for CadShot Vision. The default output folder is a CadShot folder under common
 * documents, and settings live in user.settings under a CadShot3 application-data folder. Each
 * path is recomputed on every access.
 */
using System.IO;
using Quaneren.Core;

namespace Quaneren.Common.UI.CadShotVision
{
    public static class CadShotVisionConstants
    {
        public const string CadShotOutputDirectorySettingName = "OutputDirectory";

        public static readonly string CadShotName = "CadShot";

        public static string CadShotCommonDocumentsPath => Path.Combine(Constants.QuanerenCommonDocumentsPath, CadShotName);
        public static string CadShotDataPath => Path.Combine(Constants.QuanerenCommonApplicationDataPath, CadShotName + "3");
        public static string CadShotSettingsPath => Path.Combine(CadShotDataPath, "user.settings");
    }
}
