using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Quaneren.Core.IO
    {
    /// <summary>
    /// This class handles all functions for AppScope access required to create 
    /// any operational folders needed by the app suite.
    /// </summary>
    public class CommonFolderAccess
        {
        /// <summary>
        /// Creates the specified folder.  Also establishes the default
        /// security settings for the BUILTIN\Users group.
        /// </summary>
        /// <param name="parentPath">highest level folder</param>
        /// <param name="folderName">child folder name</param>
        /// <returns>full path to the new folder</returns>
        static string CreateSubFolder(string parentPath, string folderName)
            {
            // An empty name returns the parent unchanged, so callers can pass optional names
            // through.
            if (string.IsNullOrEmpty(folderName))
                return parentPath;

            var path = Path.Combine(parentPath, folderName);

            // An existing folder keeps its current permissions. The rule below is added only to
            // folders created here.
            if (Directory.Exists(path)) // Don't create anything if it already exists
                return path;

            var directoryInfo = Directory.CreateDirectory(path);
            // InheritOnly means the Users rule does not apply to this folder itself, only to the
            // files and subfolders created inside it.
            var securitySettings = directoryInfo.GetAccessControl();

            // Let BUILTIN\Users create, modify, read, write and delete arbitrary files and subdirectories.
            securitySettings.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.InheritOnly, AccessControlType.Allow));

            directoryInfo.SetAccessControl(securitySettings);

            return path;
            }

        /// <summary>
        /// Creates the company folder under the given special folder, allowing all users
        /// to create or modify AppScope subfolders for the application
        /// </summary>
        /// <returns>path to the company folder</returns>
        public static string CreateCompanyFolder(Environment.SpecialFolder parentFolder, 
            string companyName, bool allUsers = true)
            {
            // An empty company name gives the special folder itself, which exists, so nothing is
            // created.
            var path = Path.Combine(Environment.GetFolderPath(parentFolder), companyName);

            // Don't create anything if it already exists
            if (Directory.Exists(path))
                return path;

            var directoryInfo = Directory.CreateDirectory(path);
            if (!allUsers)
                return path;
            // NoPropagateInherit applies the Users rule to this folder and its direct children,
            // but not to anything deeper.
            var securitySettings = directoryInfo.GetAccessControl();

            // Let BUILTIN\Users create, modify, read, write and delete arbitrary files and subdirectories.
            securitySettings.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            directoryInfo.SetAccessControl(securitySettings);

            return path;
            }

        /// <summary>
        /// Creates or retrieves the AppData folder structure
        /// </summary>
        /// <param name="parentPath">Parent special folder</param>
        /// <param name="companyName">Company name</param>
        /// <param name="applicationName">Application name</param>
        /// <param name="moduleName">Module name</param>
        /// <param name="subModuleName">Subdomain (e.g. Module2.JobFile)</param>
        public static string CreateAppDataFolders(Environment.SpecialFolder parentPath, string companyName,
            string applicationName = "", string moduleName = "",string subModuleName = "")
            {
            // Start with Company folder
            var scopePath = CreateCompanyFolder(parentPath, companyName);

            // Add to the folder structure
            if (!string.IsNullOrEmpty(applicationName))
                {
                // Each level is added only when the level above it was named, so a module name
                // without an application name is ignored.
                scopePath = CreateSubFolder(scopePath, applicationName);
                if (!string.IsNullOrEmpty(moduleName))
                    {
                    scopePath = CreateSubFolder(scopePath, moduleName);
                    if (!string.IsNullOrEmpty(subModuleName))
                        scopePath = CreateSubFolder(scopePath, subModuleName);
                    }
                }
            return scopePath;
            }

        /// <summary>
        /// Creates any missing folders from the parentPath, then
        /// the optional folderName beneath it.
        /// </summary>
        /// <param name="parentPath">Starting folder to begin folder creation</param>
        /// <param name="folderName">Ending folder in the appDataPath</param>
        public static string CreateAppDataFolder(string parentPath, string folderName = "")
            {
            // Nothing to create, so the path is returned even when it carries no Users rule.
            if (string.IsNullOrEmpty(folderName) && Directory.Exists(parentPath))
                return parentPath;

            // The parent path must exist so walk it back to the first folder that is present.
            var currentPath = parentPath;
            var missingFolderStack = new Stack<string>();
            // Walks up until an existing ancestor is found. For C:\A\B\C with only C:\A present,
            // it pushes "C" and then "B".
            while (!string.IsNullOrEmpty(currentPath) && !Directory.Exists(currentPath))
                {
                missingFolderStack.Push(Path.GetFileName(currentPath));
                // Ends with an empty path when no ancestor exists, for example on a drive that is
                // not present.
                currentPath = FileUtilities.GetDirectoryName(currentPath);
                }
            // No existing ancestor means there is nothing to create the folders under.
            if (string.IsNullOrEmpty(currentPath) || !Directory.Exists(currentPath))
                throw new IOException("Invalid parentPath in CreateAppDataFolder");
            
            // At this point currentPath refers to an existing folder and 
            // missingFolderStack contains the missing folders to be created in reverse order.
            foreach (var missingFolder in missingFolderStack)
                currentPath = CreateSubFolder(currentPath, missingFolder);

            if (!string.IsNullOrEmpty(folderName))
                currentPath = CreateSubFolder(currentPath, folderName);

            return currentPath;
            }

        /// <summary>
        /// Checks the specified path and creates any missing folders.  Assumes root folders are present.
        /// </summary>
        /// <param name="path">Path to a folder.  Unpredictable behavior when path 
        /// includes a file name and the file's extension (unless the file already exists).
        /// </param>
        public static void CreateFolders(string path) => CreateAppDataFolder(path);
        }
    }
