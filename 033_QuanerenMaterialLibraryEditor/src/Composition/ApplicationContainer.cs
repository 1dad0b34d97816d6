using System;
using System.IO;
using System.Windows;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Actipro;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Presentation.Core.DockingInterface;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using static System.Environment;

namespace Quaneren.MaterialLibrary.Editor.Composition
{
    /// <summary>
    /// Unity container for the editor: the connection to the material library server, the docking
    /// manager and Help are singletons; the file locations of the editor's data live here.
    /// </summary>
    public class ApplicationContainer : UnityContainer
    {
        #region Constructor

        public ApplicationContainer()
        {
            // Application.Current.Dispatcher is read here, so the container is made inside the
            // running WPF application.
            this.RegisterType<NamedPipeClientContext>(MaterialLibraryClientContext, Singleton, new InjectionConstructor(Application.Current.Dispatcher, MaterialLibraryServerApi.ServerPipeNames, "MaterialLibrary.Server", string.Empty));
            this.RegisterType<DockingManager, ActiproDockingManager>(Singleton);
            this.RegisterType<Help.Help>(Singleton);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Lazy creation without locking, so it expects access from the UI thread.
        /// </summary>
        public static ApplicationContainer Default => _default ?? (_default = new ApplicationContainer());

        /// <summary>
        /// Returns a new manager each call, as Unity needs one per registration.
        /// </summary>
        public static ContainerControlledLifetimeManager Singleton => new ContainerControlledLifetimeManager();

        #endregion

        #region Static Properties

        /// <summary>
        /// The editor's folder under the common application data; each read checks the disk and may
        /// create it, falling back to the common folders when it cannot.
        /// </summary>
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
                        if (Directory.Exists(Constants.QuanerenCommonApplicationDataPath))
                            path = Constants.QuanerenCommonApplicationDataPath;
                        else
                            path = GetFolderPath(SpecialFolder.CommonDocuments);
                    }
                }

                return path;
            }
        }

        public static string ExceptionsFile => Path.Combine(ApplicationDataPath, "Exceptions.txt");

        public static string DockingFile => Path.Combine(ApplicationDataPath, DockingLayoutFileName);

        #endregion

        #region Static Fields

        public static readonly string ApplicationNameNoVersion = "MaterialLibrary.Editor";
        public static readonly string RemoteControlPipeName = "MaterialLibrary.Editor.RemoteControl";
        public static readonly string MaterialLibraryClientContext = "MaterialLibraryClientContext";

        public const string DockingLayoutFileName = "Docking.layout";

        #endregion

        #region Private Static Fields

        private static ApplicationContainer _default;

        #endregion
    }
}
