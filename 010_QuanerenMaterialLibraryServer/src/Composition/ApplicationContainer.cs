/*
 * Unity dependency container for the server, with a lazily created shared instance and a
 * lifetime-manager factory for singleton registrations. It also holds the server's fixed names and
 * its data paths. The data folder is resolved on every read of ApplicationDataPath: it is created
 * when missing, with fallbacks if creation fails.
 */
using System;
using Unity;
using Unity.Lifetime;
using System.IO;
using Quaneren.Core;
using Quaneren.Core.IO;
using static System.Environment;
// ReSharper disable PossibleUnintendedReferenceComparison
// ReSharper disable PragmaWarningCorrectness

namespace Quaneren.MaterialLibrary.Server.Composition
{
    public class ApplicationContainer : UnityContainer
    {
        #region Constructor

        public ApplicationContainer()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The container is created on the first read and kept in _default, and later reads return
        /// that same instance.
        /// </summary>
        public static ApplicationContainer Default => _default ?? (_default = new ApplicationContainer());

        /// <summary>
        /// Each read returns a new manager, so every registration that uses Singleton gets its own
        /// instance.
        /// </summary>
        public static ContainerControlledLifetimeManager Singleton => new ContainerControlledLifetimeManager();

        #endregion

        #region Static Properties

        public static string ApplicationDataPath
        {
            get
            {
                string path = Path.Combine(Constants.QuanerenCommonApplicationDataPath, ApplicationNameNoVersion);

                if (!Directory.Exists(path))
                {
                    try
                    {
                        CommonFolderAccess.CreateAppDataFolder(path, "");
                    }
                    catch (Exception)
                    {
                        // When creating the folder throws, this falls back to the common data
                        // folder itself if it exists, and otherwise to the system Common Documents
                        // folder.
                        if (Directory.Exists(Constants.QuanerenCommonApplicationDataPath))
                            path = Constants.QuanerenCommonApplicationDataPath;
                        else
                            path = GetFolderPath(SpecialFolder.CommonDocuments);
                    }
                }

                return path;
            }
        }

        /// <summary>
        /// This follows whatever ApplicationDataPath resolves to, so the file may land in a
        /// fallback folder.
        /// </summary>
        public static string ExceptionsFile => Path.Combine(ApplicationDataPath, "Exceptions.txt");

        #endregion

        #region Static Fields

        public static readonly string ApplicationNameNoVersion = "MaterialLibrary.Server";
        public static readonly string RemoteControlPipeName = "MaterialLibrary.Server.RemoteControl";

        /// <summary>
        /// Being a const, the value is compiled into each assembly that references it.
        /// </summary>
        public const string HelpUrl = "https://help.vendor.example/docs/patternsmith-11/material-library-server/";
        #endregion

        #region Private Static Fields

        private static ApplicationContainer _default;

        #endregion
    }
}
