/*
 * Derives every folder and file location of an unpacked environment from one base path. The public
 * folder-name fields are also used when validation reports a missing folder. The config file and
 * the material library sit inside the public documents folder; for example, base "D:\Env\A" gives
 * ConfigFilePath "D:\Env\A\PublicDocuments\config.xml".
 */
using System.IO;

namespace Workflow.Environments
{
    public class EnvironmentPaths
    {
        public static readonly string ProgramData = "ProgramData";
        public static readonly string PublicDocuments = "PublicDocuments";
        public static readonly string ProjectFiles = "ProjectFiles";
        public static readonly string DestinationsFolder = "Destinations";

        private readonly string _basePath;

        /// <summary>
        /// The base path is stored as given and is only joined onto through Path.Combine, so a
        /// relative base gives relative results.
        /// </summary>
        public EnvironmentPaths(string basePath)
        {
            _basePath = basePath;
        }

        public string PublicDocumentsPath => Path.Combine(_basePath, PublicDocuments);
        public string ProductIdFolderPath => Path.Combine(_basePath, "ProductFiles");
        public string DestinationsRootPath => Path.Combine(_basePath, DestinationsFolder);
        public string DestinationImagesPath => Path.Combine(_basePath, "Images");
        public string OrdersFolderPath => Path.Combine(_basePath, "Orders");
        public string ProjectFileRootPath => Path.Combine(_basePath, ProjectFiles);
        public string ConfigFilePath => Path.Combine(PublicDocumentsPath, "config.xml");
        public string MaterialLibraryPath => Path.Combine(PublicDocumentsPath, "Material.library");
    }
}
