using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Quaneren.Core.IO;
using Quaneren.Security;

namespace Quaneren.Common.UI.Updates
{
    /// <summary>
    /// Keeps the files the update feed links to in a cache beside the update information
    /// (UnlockPath\Updates\Cache), named after the last segment of their URL.
    /// </summary>
    internal static class DownloadManager
    {
        private const string CacheDirName = "Cache";

        public static readonly string[] DocumentExtensions = { ".pdf", ".doc", ".docx", ".rtf", ".txt" };

        /// <summary>
        /// Installers and documents are downloaded ahead; other links are web pages.
        /// </summary>
        public static readonly string[] DownloadedExtensions = new[] { ".exe", ".msi", ".zip" }.Concat(DocumentExtensions).ToArray();

        private static string GetPath(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.AbsolutePath : url;
        }

        public static bool HasExtension(string url, IEnumerable<string> extensions)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            var extension = Path.GetExtension(GetPath(url));
            return extensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }

        public static string GetCacheDirectory(RightsManagementBase rights)
        {
            return Path.Combine(rights.UnlockPath, UpdateManager.UpdateInfoDirName, CacheDirName);
        }

        /// <summary>
        /// Returns null when the URL names no file.
        /// </summary>
        public static string GetCacheFileName(RightsManagementBase rights, string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            var fileName = Path.GetFileName(Uri.UnescapeDataString(GetPath(url)));
            return string.IsNullOrEmpty(fileName) ? null : Path.Combine(GetCacheDirectory(rights), fileName);
        }

        public static bool DoesCacheFileExist(RightsManagementBase rights, string url, out string fileName)
        {
            fileName = GetCacheFileName(rights, url);
            return fileName != null && File.Exists(fileName);
        }

        /// <summary>
        /// Downloads the file unless it is cached already. The download goes to a temporary name
        /// first, so an interrupted download leaves no cache file.
        /// </summary>
        public static void DownloadToCache(RightsManagementBase rights, string url)
        {
            if (DoesCacheFileExist(rights, url, out var fileName) || fileName == null)
            {
                return;
            }

            var cacheDirectory = GetCacheDirectory(rights);
            if (!Directory.Exists(cacheDirectory))
            {
                CommonFolderAccess.CreateAppDataFolder(cacheDirectory);
            }

            var downloadFileName = fileName + ".download";
            UpdateManager.LogEvent("Downloading {0}", url);
            using (var client = new WebClient())
            {
                client.DownloadFile(url, downloadFileName);
            }
            File.Move(downloadFileName, fileName);
        }

        public static void DeleteUpdateCache(RightsManagementBase rights)
        {
            var cacheDirectory = GetCacheDirectory(rights);
            try
            {
                if (Directory.Exists(cacheDirectory))
                {
                    Directory.Delete(cacheDirectory, true);
                }
            }
            catch (Exception exception)
            {
                UpdateManager.LogException(exception, dumpStack: false);
            }
        }
    }
}
