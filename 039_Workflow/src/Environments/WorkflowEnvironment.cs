/*
 * Loads and unloads a workflow environment packed as a zip file. Loading checks the file, extracts
 * it to a folder named after the zip under the application's environments path, and checks that
 * the required folders and config file exist. It then rewrites the environment's config so its
 * destination folders point at the local disk, and moves the material library client onto the
 * environment's library. ClearEnvironment reverses this using the server name recorded during
 * setup and reloads the default product config. The default instance is shared, and the in-use
 * flag is static, so it is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Presentation.Core;
using Unity;
using Workflow.Composition;
using Workflow.Data.Configuration;
using Workflow.Data.FileSource;
using Config = Workflow.Data.Configuration.Config;
using Resources = Workflow.Properties.Resources;

namespace Workflow.Environments
{
    using Resources = global::Workflow.Properties.Resources;

    [System.Reflection.Obfuscation(Exclude = true)]
    public class WorkflowEnvironment : ObservableObject
    {
        private static WorkflowEnvironment _default;

        public static string WorkflowEnvironmentFileFilter => FileUtilities.GetFileExtensionFilters(
            FileUtilities.AllFilesFilterPlacement.Last,
            false,
            new Dictionary<string, string[]>
            {
                { Resources.FileFilterEnvironment, new[] { ".zip" } }
            });

        /// <summary>
        /// Static, so every instance reports the same in-use state, even though each instance keeps
        /// its own environment name and recorded server name.
        /// </summary>
        private static bool _usingEnvironment;
        private string _environmentFileName;
        /// <summary>
        /// Records the server the material library client used before an environment moved it, so
        /// ClearEnvironment can switch back. It stays null when setup ran on an already local
        /// connection.
        /// </summary>
        private string _previousMaterialLibraryServerName;

        public static WorkflowEnvironment Default => _default ?? (_default = new WorkflowEnvironment());

        public EnvironmentPaths EnvironmentPaths { get; private set; }

        public bool UsingEnvironment
        {
            get => _usingEnvironment;
            set
            {
                Set(() => UsingEnvironment, ref _usingEnvironment, value);
                // EnvironmentName depends on this flag, so its change is raised here as well.
                RaisePropertyChanged(() => EnvironmentName);
            }
        }

        public string EnvironmentName => !_usingEnvironment ? Resources.None : _environmentFileName;

        /// <summary>
        /// Removes the environments root and one separator from paths under it while an environment
        /// is active. For example, with root "C:\Envs", the path "C:\Envs\Shop\Orders" becomes
        /// "Shop\Orders". Any other path, or any path while no environment is active, is returned
        /// unchanged.
        /// </summary>
        public string GetPath(string path)
        {
            return !UsingEnvironment || !path.StartsWith(ApplicationContainer.EnvironmentsPath)
                ? path
                : path.Substring(ApplicationContainer.EnvironmentsPath.Length + 1);
        }

        public void ClearEnvironment()
        {
            if (!UsingEnvironment)
            {
                return;
            }

            var client = ApplicationContainer.Default.Resolve<NamedPipeClientContext>(ApplicationContainer.MaterialLibraryClientContext);

            // A local server had the environment library opened in place, so it is told to restore
            // its own library.
            if (client.Pipe.ClientServerInformation.IsLocalConnection)
            {
                var serverApi = ApplicationContainer.Default.Resolve<MaterialLibraryServerApi>();
                serverApi?.RestoreLibrary();
            }

            // When no server name was recorded, ServerName.Equals(null) is false, so the client is
            // still disconnected and reconnected, and the fallback below picks the first server
            // item.
            if (!client.SelectedServerNameItem.ServerName.Equals(_previousMaterialLibraryServerName))
            {
                client.DisconnectFromServer();
                client.SelectedServerNameItem = client.ServerNameItems.FirstOrDefault(i => i.ServerName.Equals(_previousMaterialLibraryServerName)) ?? client.ServerNameItems.First();
                client.ConnectToServer();
            }

            // Reloads the default product config and flags the update as an environment change
            // before the in-use flag is cleared.
            ApplicationContainer.Config.Update(Config.Load(ConfigFileSource.DefaultProductConfigLocation), ConfigItemUpdated.EnvironmentChanged);
            _previousMaterialLibraryServerName = null;
            UsingEnvironment = false;
        }

        /// <summary>
        /// Opens the environment's material library on the client's first server item. When the
        /// pipe is down, or connected to a remote server, it records the current server name,
        /// selects the first item, and opens the library from a Connected handler once the
        /// connection is up. A local connection opens the library at once. First() throws if the
        /// client lists no servers.
        /// </summary>
        private void SetupMaterialLibrary(EnvironmentPaths paths)
        {
            var client = ApplicationContainer.Default.Resolve<NamedPipeClientContext>(ApplicationContainer.MaterialLibraryClientContext);

            if (!client.IsPipeConnected)
            {
                _previousMaterialLibraryServerName = client.SelectedServerNameItem?.ServerName ?? client.ServerNameItems.First().ServerName;
                client.SelectedServerNameItem = client.ServerNameItems.First();

                client.Connected += OnMaterialLibraryClientConnected;
                client.ConnectToServer();
                return;
            }

            if (client.Pipe.ClientServerInformation.IsLocalConnection)
            {
                var serverApi = ApplicationContainer.Default.Resolve<MaterialLibraryServerApi>();
                serverApi?.OpenLibrary(paths.MaterialLibraryPath, true);
            }
            else
            {
                _previousMaterialLibraryServerName = client.SelectedServerNameItem?.ServerName ?? client.ServerNameItems.First().ServerName;

                client.DisconnectFromServer();
                client.SelectedServerNameItem = client.ServerNameItems.First();
                client.Connected += OnMaterialLibraryClientConnected;
                client.ConnectToServer();
            }

            // Removes itself from Connected before doing anything else, so each reconnect opens
            // the library only once and handlers do not pile up across repeated setups.
            void OnMaterialLibraryClientConnected(object sender, EventArgs e)
            {
                ((NamedPipeClientContext)sender).Connected -= OnMaterialLibraryClientConnected;

                var serverApi = ApplicationContainer.Default.Resolve<MaterialLibraryServerApi>();

                if (serverApi == null)
                {
                    UniformMessageBox.ShowError(Resources.FailedMaterialLibraryConnectionProcess);
                    return;
                }

                serverApi.OpenLibrary(paths.MaterialLibraryPath, true);
            }
        }

        /// <summary>
        /// Returns (true, "") on success, or false with a localized message. Each failure returns
        /// before any shared state changes. A failed validation still leaves the extracted folder
        /// on disk until CleanupEnvironments runs.
        /// </summary>
        public (bool, string) ConfigureWorkflowEnvironment(string path)
        {
            if (!File.Exists(path) || !FileUtilities.HasZipHeader(path))
            {
                return (false, Resources.EnvironmentErrorInvalidFile);
            }

            var (environmentPaths, isValid, errorMessage) = ExtractAndValidateEnvironment(path);

            if (!isValid)
            {
                return (false, errorMessage);
            }

            var envConfig = Config.Load(environmentPaths.ConfigFilePath);
            if (envConfig == null)
            {
                return (false, string.Format(Resources.EnvironmentErrorFailedToLoad, environmentPaths.ConfigFilePath));
            }

            var newConfig = RewriteConfig(
                envConfig,
                environmentPaths.ProductIdFolderPath,
                environmentPaths.OrdersFolderPath,
                environmentPaths.ProjectFileRootPath,
                environmentPaths.DestinationsRootPath,
                environmentPaths.DestinationImagesPath);

            if (newConfig == null)
            {
                return (false, Resources.EnvironmentErrorFailedWriting);
            }

            // The library is set up before the paths, name and flag are stored. The flag set
            // raises EnvironmentName, and the new config is pushed last, so listeners of the
            // config update see the environment already marked as in use.
            SetupMaterialLibrary(environmentPaths);

            EnvironmentPaths = environmentPaths;
            _environmentFileName = Path.GetFileName(path);
            UsingEnvironment = true;

            ApplicationContainer.Config.Update(newConfig, ConfigItemUpdated.EnvironmentChanged);
            return (true, "");
        }

        private static (EnvironmentPaths, bool, string) ExtractAndValidateEnvironment(string path)
        {
            // The folder is named after the zip file without its extension, so "Shop.zip" extracts
            // to "<environments>\Shop".
            var extractFolder = Path.Combine(ApplicationContainer.EnvironmentsPath, Path.GetFileNameWithoutExtension(path) ?? throw new InvalidOperationException());

            // An existing folder that passes validation is reused as it is and the zip is not
            // extracted again, so a changed zip with the same file name is not picked up. A folder
            // that fails validation is deleted first, because ExtractToDirectory does not
            // overwrite existing files.
            if (Directory.Exists(extractFolder))
            {
                var (extractPaths, isValid, errorMessages) = ValidatePaths(extractFolder);
                if (isValid)
                {
                    return (extractPaths, true, errorMessages);
                }

                Directory.Delete(extractFolder, true);
            }

            ZipFile.ExtractToDirectory(path, extractFolder);
            return ValidatePaths(extractFolder);
        }

        /// <summary>
        /// Every check runs even after a failure, so the returned text lists every missing folder
        /// and the missing config file, one line each.
        /// </summary>
        private static (EnvironmentPaths, bool, string) ValidatePaths(string envRootPath)
        {
            var envPaths = new EnvironmentPaths(envRootPath);

            var sb = new System.Text.StringBuilder();

            var valid = CheckFolder(envPaths.DestinationsRootPath, EnvironmentPaths.DestinationsFolder, sb);

            if (!CheckFolder(envPaths.ProductIdFolderPath, "ProductFiles", sb))
            {
                valid = false;
            }

            if (!CheckFolder(envPaths.OrdersFolderPath, "Orders", sb))
            {
                valid = false;
            }

            if (!CheckFolder(envPaths.OrdersFolderPath, "Orders", sb))
            {
                valid = false;
            }

            if (!CheckFolder(envPaths.ProjectFileRootPath, EnvironmentPaths.ProjectFiles, sb))
            {
                valid = false;
            }

            if (!CheckFolder(envPaths.PublicDocumentsPath, EnvironmentPaths.PublicDocuments, sb))
            {
                valid = false;
            }

            if (!File.Exists(envPaths.ConfigFilePath))
            {
                valid = false;
                sb.AppendLine(string.Format(Resources.EnvironmentErrorNoConfigFile, EnvironmentPaths.PublicDocuments));
            }

            return (envPaths, valid, sb.ToString());
        }

        private static bool CheckFolder(string directory, string folderName, System.Text.StringBuilder errorBuilder)
        {
            if (Directory.Exists(directory))
            {
                return true;
            }

            errorBuilder.AppendLine(string.Format(Resources.EnvironmentErrorNoFolder, folderName));
            return false;
        }

        /// <summary>
        /// Builds a destination for each subfolder of the environment's destinations root that has
        /// a matching config entry, and drops config entries that have no folder. Matching uses
        /// Path.EndsWith, so a folder named "Cut" also matches a destination path ending in
        /// "PreCut", and the first such entry wins.
        /// </summary>
        private static Config RewriteConfig(
            Config envConfig,
            string productPath,
            string orderPath,
            string patternsPath,
            string destinationRoot,
            string imagesPath)
        {
            var updatedDestinations = new List<Destination>();

            var root = new DirectoryInfo(destinationRoot);
            var destinationDirectories = root.GetDirectories();
            foreach (var directory in destinationDirectories)
            {
                var oldDestination = envConfig.Destinations.FirstOrDefault(d => d.Path.EndsWith(directory.Name));
                if (oldDestination == null)
                {
                    continue;
                }

                // When the recorded image file exists on this machine, the image is taken from the
                // environment's Images folder under the same file name; otherwise the recorded
                // path is kept.
                var imagePath = File.Exists(oldDestination.ImagePath)
                    ? Path.Combine(imagesPath, Path.GetFileName(oldDestination.ImagePath))
                    : oldDestination.ImagePath;

                // A configured DestinationRootFolder moves each destination under that root,
                // keeping the folder name. The folder is created there if it is missing, so the
                // rewritten config always points at existing folders.
                var path = string.IsNullOrEmpty(AppSettings.Default.DestinationRootFolder)
                    ? directory.FullName
                    : Path.Combine(AppSettings.Default.DestinationRootFolder, directory.Name);

                if (!Directory.Exists(path))
                {
                    CommonFolderAccess.CreateFolders(path);
                }

                updatedDestinations.Add(new Destination(oldDestination.Name, path, oldDestination.BackgroundColor, imagePath, oldDestination.SelectedPlotterId));
            }

            // Keeps the environment's file tags and column configurations, but replaces its
            // pattern, product and order folders with the extracted ones.
            return new Config(patternsPath, productPath, orderPath, envConfig.FileTags, updatedDestinations, envConfig.ColumnConfigurations);
        }

        /// <summary>
        /// Deletes every extracted environment folder, including the one in use if an environment
        /// is active, and leaves the in-use state untouched.
        /// </summary>
        public static void CleanupEnvironments()
        {
            var directories = Directory.EnumerateDirectories(ApplicationContainer.EnvironmentsPath);
            foreach (var directory in directories)
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
