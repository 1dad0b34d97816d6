/*
 * Finds the installed CadShotMobile server and its version through the file utilities, and sends
 * HTTP GET commands to a server on the local machine. It also builds the folder and settings paths
 * the app uses. The restart and reload-unlock requests both go through SendServerRequest, which
 * builds its request with BuildCadShotHttpRequest and BuildBaseServerUrl, waits up to five seconds
 * and can show a message. CadShotDiagnosticsPath calls IsLegacyVersion, so it reads the installed
 * version again each time it is read.
 */
using Quaneren.Common.UI.CadShot;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;
using System;
using System.IO;
using System.Net;
using System.Windows;
using Resources = Quaneren.Common.UI.Properties.Resources;

namespace Quaneren.Common.UI.CadShotMobile
{
    public static class CadShotMobileServerUtility
    {
        public static bool IsCadShotMobileInstalled()
        {
            string cadshotServerExe = Quaneren.Core.IO.FileUtilities.FindCadShotMobileServerExe();

            return !String.IsNullOrEmpty(cadshotServerExe);
        }

        /// <summary>
        /// A major version of 1 counts as legacy. When no version is found, the result is false, so
        /// CadShotDiagnosticsPath falls back to the version 2 server data folder.
        /// </summary>
        public static bool IsLegacyVersion()
        {
            Version cadshotVersion = Quaneren.Core.IO.FileUtilities.FindCadShotMobileVersion();

            return (cadshotVersion == null) ? false : (cadshotVersion.Major == 1);
        }

        public static string GetVersionLabel()
        {
            Version cadshotVersion = Quaneren.Core.IO.FileUtilities.FindCadShotMobileVersion();

            // When a version is known, it is shown with all four parts, for example 2.1.0.5. When
            // none is found, the resource text is shown instead.
            return (cadshotVersion == null) ? Resources.VersionNumberUnavailable : cadshotVersion.ToString(4);
        }

        /// <summary>
        /// Failure messages are shown by default here. The reload-unlock request is silent by
        /// default.
        /// </summary>
        public static bool SendRestartServerRequest(bool displaySuccess, bool displayFailure = true)
        {
            return SendServerRequest(displaySuccess, displayFailure, CadShotMobileConstants.ServerRestartHttpCommand,
                                    Resources.CadShotMobileServerRestartSuccess, Resources.CadShotMobileServerRestartFailedNotFound,
                                    Resources.CadShotMobileServerRestartFailed);
        }

        /// <summary>
        /// Asks the server to load the unlock again, after the licence changed here.
        /// </summary>
        public static bool SendReloadUnlockRequest(bool displaySuccess = false, bool displayFailure = false)
        {
            // The same text is passed for both failure kinds, so the user sees one message whether
            // or not the server could be reached.
            return SendServerRequest(displaySuccess, displayFailure, CadShotMobileConstants.ServerLoadUnlockHttpCommand,
                                    CadShotResources.ServerLoadUnlockSuccess, CadShotResources.CadShotServerNotRunning,
                                    CadShotResources.CadShotServerNotRunning);
        }

        /// <summary>
        /// A call succeeds when GetResponse returns within the timeout. Only whether it throws
        /// matters, and the body is not read. A WebException (no connection, timeout or an HTTP
        /// error status) shows failedNotFoundMessage. Any other exception shows failedMessage. Both
        /// failures return false.
        /// </summary>
        private static bool SendServerRequest(bool displaySuccess, bool displayFailure, string command,
                                            string successMessage, string failedNotFoundMessage, string failedMessage)
        {
            try
            {
                WebRequest wr = BuildCadShotHttpRequest(command);
                // The timeout is in milliseconds, so the request gets five seconds.
                wr.Timeout = 5000;
                wr.GetResponse();
                if (displaySuccess)
                {
                    UniformMessageBox.ShowInformation(successMessage);
                }
                return true;
            }
            catch (WebException)
            {
                if (displayFailure)
                {
                    UniformMessageBox.ShowError(failedNotFoundMessage);
                }
                return false;
            }
            catch (Exception)
            {
                if (displayFailure)
                {
                    UniformMessageBox.ShowError(failedMessage);
                }
                return false;
            }
        }

        /// <summary>
        /// With a null or empty command, the request targets the base URL only. Otherwise the
        /// command and a trailing slash are appended after the CadShot path segment.
        /// </summary>
        public static WebRequest BuildCadShotHttpRequest(string command)
        {
            String uri = BuildBaseServerUrl("localhost");
            if (!string.IsNullOrEmpty(command))
            {
                uri += command;
                uri += "/";
            }
            WebRequest request = HttpWebRequest.Create(uri);
            request.Method = "GET";

            return request;
        }

        public static string BuildBaseServerUrl(string ipAddress)
        {
            // The address is inserted exactly as given, between the scheme and the Port constant,
            // and the result ends with a slash so that commands can be appended directly.
            return "http://" + ipAddress + ":" + CadShotMobileConstants.Port + "/CadShot/";
        }
    }

    public static class CadShotMobileConstants
    {
        public const string Port = "9594";

        public const string ServerRestartHttpCommand = "Restart";
        public const string ServerLoadUnlockHttpCommand = "LoadUnlock";

        public const string CadShotMobileName = "CadShotMobile";
        public const string PictureCache = "PictureCache";
        public const string Diagnostics = "Diagnostics";
        /// <summary>
        /// ServiceName and CadShotServerName hold the same text. The ini file and the version 2
        /// server data folder are built from CadShotServerName.
        /// </summary>
        public const string ServiceName = "CadShotServer";

        public const string CadShotServerName = "CadShotServer";

        public static string CadShotCommonDocumentsPath
        {
            get
            {
                return Path.Combine(Constants.QuanerenCommonDocumentsPath, CadShotMobileName);
            }
        }
        /// <summary>
        /// The folder is chosen from the installed version on each read: the version 1 data folder
        /// for a legacy install, otherwise the version 2 server data folder.
        /// </summary>
        public static string CadShotDiagnosticsPath
        {
            get
            {
                if (CadShotMobileServerUtility.IsLegacyVersion())
                {
                    return Path.Combine(CadShotMobileV1DataPath, Diagnostics);
                }
                else
                {
                    return Path.Combine(CadShotMobileV2ServerDataPath, Diagnostics);
                }
            }
        }
        public static string CadShotMobileV1DataPath
        {
            get
            {
                return Path.Combine(Constants.QuanerenCommonApplicationDataPath, CadShotMobileName);
            }
        }
        public static string CadShotIniFilePath
        {
            get
            {
                return Path.Combine(CadShotMobileV1DataPath, CadShotServerName + ".ini");
            }
        }
        public static string CadShotMobileV2ServerDataPath
        {
            get
            {
                return Path.Combine(Constants.QuanerenCommonApplicationDataPath, CadShotServerName);
            }
        }
        public static string CadShotMobileV2DataPath
        {
            get
            {
                // This folder name is a literal, unlike the other folders here, which are built
                // from the name constants.
                return Path.Combine(Constants.QuanerenCommonApplicationDataPath, "CadShotMobile2");
            }
        }
        /// <summary>
        /// The capture engine's own calibration files (*.yaml), under the version 2 server data.
        /// </summary>
        public static string EngineCustomCalibrationPath
        {
            get
            {
                return Path.Combine(CadShotMobileV2ServerDataPath, "Engine", "CustomCalibration");
            }
        }
        public const string CadShotMobile2OutputDirectorySettingName = "OutputDirectory";
        public static string CadShotMobile2SettingsPath
        {
            get
            {
                return Path.Combine(CadShotMobileV2DataPath, "user.settings");
            }
        }
    }
}
