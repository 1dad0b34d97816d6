/*
 * Builds the application's dependency-injection container on Unity and exposes one shared instance
 * through Default. The constructor registers the docking and ribbon managers, data sources, main
 * window, tab contexts and a named pipe client as container-scoped singletons. Default is created
 * on first access, preferring a container stored in the application resources under the key
 * "ApplicationContainer". Static properties resolve services from Default and derive data, log and
 * document paths from the application name. The material library root group can be registered,
 * released and checked at run time through a lifetime manager that the instance keeps.
 */
using System;
using System.IO;
using System.Windows;
using Quaneren.Common.UI;
using Quaneren.Common.UI.Actipro;
using Quaneren.Core;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.RibbonInterface;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Workflow.Data.FileSource;
using Workflow.Data.Orders;
using Workflow.Debug;
using Workflow.Help;
using Workflow.Orders;
using Workflow.Orders.History;
using Workflow.Preferences.Configuration;
using Workflow.ProductCreate;
using Workflow.ProductPackaging;

namespace Workflow.Composition
{
    public class ApplicationContainer : UnityContainer
    {
        public static readonly string ApplicationNameNoVersion = "Workflow";
        public static readonly string PatternSmithPath = FileUtilities.FindPatternSmithExe(FileUtilities.PatternSmithVersion.Standard);
        /// <summary>
        /// The registration name and pipe-client arguments for the material library; named
        /// registrations must be resolved with these same strings.
        /// </summary>
        public static readonly string MaterialLibraryClientContext = "MaterialLibraryClientContext";
        public static readonly string MaterialLibraryServerProcessName = "MaterialLibrary.Server";
        public static readonly string MaterialLibraryRootGroupCacheName = "MaterialLibraryRootGroupCache";
        /// <summary>
        /// Registers Application.Current.Dispatcher; outside a running WPF application, as in the
        /// fallback path in GetContainer when Application.Current is null, the dispatcher of the
        /// constructing thread is used instead.
        /// </summary>
        public ApplicationContainer()
        {
            // Each registration gets its own lifetime manager from Singleton, so the container
            // hands back one instance per type for its lifetime.
            this.RegisterType<DockingManager, ActiproDockingManager>(Singleton);
            this.RegisterType<RibbonManager, ActiproRibbonManager>(Singleton);

            this.RegisterType<IToolCollectionSource, ToolCollectionFileSource>(Singleton, new InjectionConstructor(Quaneren.Plotting.Constants.PlottingCommonApplicationDataPath));
            this.RegisterType<ConfigFileSource>(Singleton);
            this.RegisterType<OrderLog>(Singleton);

            this.RegisterInstance(Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher);

            this.RegisterType<MainWindow>(Singleton);
            this.RegisterType<MainWindowContext>(Singleton);
            this.RegisterType<Orders.Orders>(Singleton);
            this.RegisterType<ConfigContext>(Singleton);
            this.RegisterType<Package>(Singleton);
            this.RegisterType<Products>(Singleton);
            this.RegisterType<History>(Singleton);
            // Named registration, so it resolves only with MaterialLibraryClientContext as the
            // name; the arguments are evaluated once here, so the dispatcher captured now is the
            // one every later resolve receives.
            this.RegisterType<NamedPipeClientContext>(MaterialLibraryClientContext, Singleton, new InjectionConstructor(Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher, MaterialLibraryServerApi.ServerPipeNames, MaterialLibraryServerProcessName, string.Empty));
            this.RegisterType<WorkflowDebugTools>(Singleton);
            this.RegisterType<global::Workflow.Help.Help>(Singleton);
        }

        /// <summary>
        /// Returns the container declared in the application resources when one exists, so resource
        /// lookups and code share one instance; with no running application or no such resource, a
        /// fresh container is built.
        /// </summary>
        private static ApplicationContainer GetContainer()
        {
            if (Application.Current == null)
                return new ApplicationContainer();

            if (Application.Current.TryFindResource("ApplicationContainer") is ApplicationContainer container)
                return container;

            return new ApplicationContainer();
        }

        private static ApplicationContainer _default;
        /// <summary>
        /// Assigned on first read and never reset, so every static accessor below resolves from the
        /// same container.
        /// </summary>
        public static ApplicationContainer Default => _default ?? (_default = GetContainer());

        /// <summary>
        /// Returns a new manager on every read, because a lifetime manager belongs to a single
        /// registration and each registration needs its own.
        /// </summary>
        public static ContainerControlledLifetimeManager Singleton => new ContainerControlledLifetimeManager();

        /// <summary>
        /// Resolved on each access; since both types are registered as singletons, these return the
        /// same instance each time.
        /// </summary>
        public static OrderLog OrderLog => Default.Resolve<OrderLog>();
        public static global::Workflow.Help.Help Help => Default.Resolve<global::Workflow.Help.Help>();
        
        
        private static Window _mainWindow;
        /// <summary>
        /// Also cached in a static field, so later reads skip the container once the window has
        /// been resolved.
        /// </summary>
        public static Window MainWindow => _mainWindow ?? (_mainWindow = Default.Resolve<MainWindow>());
        public static ConfigFileSource Config => Default.Resolve<ConfigFileSource>();

        /// <summary>
        /// For example, ProductCachePath becomes &lt;common application data
        /// path&gt;\Workflow\products.
        /// </summary>
        public static string ApplicationPath => Path.Combine(Quaneren.Core.Constants.QuanerenCommonApplicationDataPath, ApplicationNameNoVersion);
        /// <summary>
        /// Recomputed on every access, so ExceptionsFile and DefaultAtomicErrorLogFileLocation call
        /// CreateProductDataDirectory each time they are read.
        /// </summary>
        public static string LogsPath => Quaneren.Core.Constants.CreateProductDataDirectory(ApplicationNameNoVersion, "Logs");
        public static string DefaultAtomicErrorLogFileLocation => Path.Combine(LogsPath, "atomic-errors.log");

        public static string WorkflowApplicationOrderLoggingDataPath => Quaneren.Core.Constants.CreateProductDataDirectory(ApplicationNameNoVersion, "Orders");
        public static string EnvironmentsPath => Quaneren.Core.Constants.CreateProductDataDirectory(ApplicationNameNoVersion, "Environments");
        public static string DefaultDestinationRoot => Quaneren.Core.Constants.CreateProductDataDirectory(ApplicationNameNoVersion, "DefaultDestination");
        public static string WorkflowDocumentsPath => Path.Combine(Quaneren.Core.Constants.QuanerenCommonDocumentsPath, ApplicationNameNoVersion);
        public static string WorkflowImagePath => Path.Combine(WorkflowDocumentsPath, "Images");
        public static string DefaultProductsPath => Path.Combine(WorkflowDocumentsPath, "ProductFiles");

        public static string ProductCachePath => Path.Combine(ApplicationPath, "products");

        public static int MaximumDaysToKeepLogs => 30;
        public static string ExceptionsFile => Path.Combine(LogsPath, "Exceptions.txt");

        /// <summary>
        /// A new LogHelper is made on each access, each given the same exceptions file path.
        /// </summary>
        public static LogHelper LogHelper => new LogHelper(ExceptionsFile);
        




        public const string HelpUrl = "https://help.vendor.example/docs/workflow-3/";

        public const string OrdersTabName = "OrdersTab";
        public const string PackageTabName = "PackageTab";
        public const string ProductsTabName = "ProductsTab";
        public const string ProductEditingTabName = "ProductEditingTab";
        public const string HistoryTabName = "HistoryTab";
        public const string DebugTabName = "DebugTab";

        /// <summary>
        /// Creates the shared folders that the paths above rely on: the application folder under
        /// common application data, plus a logs folder and the Images and ProductFiles folders
        /// under common documents.
        /// </summary>
        public static void CreateDataDirectories()
        {
            CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonApplicationData, "Quaneren", ApplicationNameNoVersion);
            CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonDocuments, "Quaneren", "Logs");
            CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonDocuments, "Quaneren", ApplicationNameNoVersion, "Images");
            CommonFolderAccess.CreateAppDataFolders(Environment.SpecialFolder.CommonDocuments, "Quaneren", ApplicationNameNoVersion, "ProductFiles");
        }

        /// <summary>
        /// Non-null only while a root group is registered and not yet released.
        /// </summary>
        private ContainerControlledLifetimeManager _materialLibraryRootGroupCacheLifetimeManager;

        public void RegisterMaterialLibraryRootGroupCache(MaterialGroup rootGroup)
        {
            // A fresh manager replaces any earlier one, so a second call re-registers the name
            // with the new group.
            _materialLibraryRootGroupCacheLifetimeManager = new ContainerControlledLifetimeManager();

            this.RegisterInstance(
                MaterialLibraryRootGroupCacheName,
                rootGroup,
                _materialLibraryRootGroupCacheLifetimeManager
            );
        }

        // This can be called to allow the MaterialLibraryRootGroupCache to be garbage collected.
        public void UnregisterMaterialLibraryRootGroupCache()
        {
            // Clearing the value drops the container's reference to the group, but the named
            // registration itself remains.
            _materialLibraryRootGroupCacheLifetimeManager?.RemoveValue();
            _materialLibraryRootGroupCacheLifetimeManager = null;
        }

        public bool CanResolveMaterialLibraryRootGroupCache()
        {
            // Both checks are needed because the registration outlives
            // UnregisterMaterialLibraryRootGroupCache; only the null manager shows that the value
            // was released.
            return ((IUnityContainer)this).IsRegistered(typeof(MaterialGroup), MaterialLibraryRootGroupCacheName)
                && _materialLibraryRootGroupCacheLifetimeManager != null;
        }
    }
}
