/*
 * Builds the application's Unity dependency container. The constructor registers file-backed
 * option sources, managers, windows and UI services, nearly all as container-scoped singletons.
 * Docking, ribbon and help services are registered under the names ProjectEditingName and
 * PatternEditingName, so project editing and pattern editing each get their own instance. A lazily
 * created static Default prefers a container found as the "ApplicationContainer" application
 * resource and builds a new one otherwise. The properties derive fixed file and folder locations
 * under the application data path for layouts, recovery, logs, presets and recent-item lists.
 */
using Quaneren.Common.UI;
using Quaneren.Common.UI.Actipro;
using Quaneren.Core;
using Quaneren.Core.Logging;
using Quaneren.Core.Nesting.MaterialLibrary;
using Quaneren.Plotting;
using Quaneren.PatternSmith.Help;
using Quaneren.PatternSmith.PatternEditing;
using Quaneren.PatternSmith.Plotting;
using Quaneren.PatternSmith.Plugins;
using Quaneren.PatternSmith.Toolbox;
using Quaneren.PatternSmith.ToolPriority;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.AutomaticCleanup.Configurations;
using Quaneren.Presentation.Core.Controls;
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Documents;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.FileSystem;
using Quaneren.Presentation.Core.RibbonInterface;
using Quaneren.Presentation.Core.Utilities;
using Microsoft.Win32;
using System;
using System.IO;
using System.Resources;
using System.Windows;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace Quaneren.PatternSmith.Composition
{
    public class ApplicationContainer : UnityContainer, IRecentItemFileProvider
    {
        /// <summary>
        /// Used as registration names, so a resolve must pass the same string to reach the matching
        /// instance.
        /// </summary>
        public static readonly string ProjectEditingName = "ProjectManagement";
        public static readonly string PatternEditingName = "PatternEditing";
        public static readonly string MaterialLibraryClientContext = "MaterialLibraryClientContext";

        public static readonly string ApplicationNameNoVersion = "PatternSmith";
        public static readonly string ApplicationLauncherFile = "PatternSmith.Launcher.exe";

        /// <summary>
        /// Format string with two placeholders; for example, arguments 2 and 5 give "PatternSmith
        /// 2.5 Release Notes.pdf".
        /// </summary>
        public const string ReleaseNotes = "PatternSmith {0}.{1} Release Notes.pdf";
        public const string RecoveryFolderName = "Recovery";
        public const string DockingLayoutFileName = "Docking.layout";
        public const string PatternEditorLayoutFileName = "PatternEditor.layout";
        public const string SeamAllowancePresetsFileName = "SeamAllowance.presets";

        #region Constructors

        public ApplicationContainer()
        {
            // The tool collection is read from the plotting common data path, while the option
            // sources below use the PatternSmith data path.
            this.RegisterType<IToolCollectionSource, ToolCollectionFileSource>(Singleton, new InjectionConstructor(Quaneren.Plotting.Constants.PlottingCommonApplicationDataPath));

            this.RegisterType<ISortingOptionsSource, SortingOptionsFileSource>(Singleton, new InjectionConstructor(Quaneren.Core.Constants.QuanerenPatternSmithDataPath));
            this.RegisterType<IPlottingOptionsSource, PlottingOptionsFileSource>(Singleton, new InjectionConstructor(Quaneren.Core.Constants.QuanerenPatternSmithDataPath));
            // The second argument is resolved from this container, so the priority list shares the
            // singleton tool collection source registered above.
            this.RegisterType<IPriorityListSource, PriorityListFileSource>(Singleton, new InjectionConstructor(Quaneren.Core.Constants.QuanerenPatternSmithDataPath, new ResolvedParameter<IToolCollectionSource>()));

            this.RegisterType<ITemplatesDataSource, TemplatesUtilities>(Singleton);

            this.RegisterType<DataSourcesService>(Singleton);

            this.RegisterType<ToolboxGroups>(Singleton);
            this.RegisterType<ToolOrder>(Singleton);

            this.RegisterType<MainWindowContext>(Singleton);
            this.RegisterType<MainWindow>(Singleton);
            this.RegisterType<MainWindowStatusBarContext>(Singleton);

            // The same mapping is registered under two names, and each name gets its own
            // singleton, so the two editing contexts never share a docking or ribbon manager.
            this.RegisterType<DockingManager, ActiproDockingManager>(ProjectEditingName, Singleton);
            this.RegisterType<DockingManager, ActiproDockingManager>(PatternEditingName, Singleton);
            this.RegisterType<RibbonManager, ActiproRibbonManager>(ProjectEditingName, Singleton);
            this.RegisterType<RibbonManager, ActiproRibbonManager>(PatternEditingName, Singleton);
            this.RegisterType<DocumentManager>(Singleton);
            this.RegisterType<EditorWindowManager>(Singleton);
            this.RegisterType<PlotterManager>(Singleton);
            this.RegisterType<PlotJobManager>(Singleton);
            this.RegisterType<SettingsPersistedPlotterSource>(Singleton);

            // Application.Current.Dispatcher is read here, when the constructor runs. Outside a
            // WPF application, the dispatcher of the constructing thread is used instead.
            // GetDefaultContainer takes that path when Application.Current is null.
            this.RegisterType<NamedPipeClientContext>(MaterialLibraryClientContext, Singleton, new InjectionConstructor(Application.Current?.Dispatcher ?? System.Windows.Threading.Dispatcher.CurrentDispatcher, MaterialLibraryServerApi.ServerPipeNames, "MaterialLibrary.Server", string.Empty ));

            this.RegisterType<AutomaticReplacementConfigurationsSettings>(Singleton);

            // Each Help instance receives the RibbonManager registered under its own name, which
            // ties project help and pattern help to separate ribbons.
            this.RegisterType<Help.Help>(ProjectEditingName, Singleton, new InjectionConstructor(new ResolvedParameter<RibbonManager>(ProjectEditingName)));
            this.RegisterType<Help.Help>(PatternEditingName, Singleton, new InjectionConstructor(new ResolvedParameter<RibbonManager>(PatternEditingName)));

            this.RegisterType<UniformSplashBannerController>(Singleton);
        }
        #endregion

        #region Instance Property

        /// <summary>
        /// Cache for Default, assigned on the first read of that property.
        /// </summary>
        static ApplicationContainer _default;

        static ApplicationContainer GetDefaultContainer()
        {
            // With no WPF Application running there are no resources to search, so a new container
            // is built.
            if (Application.Current == null) { return new ApplicationContainer();  }

            // TryFindResource gives null when no resource has that key, and the as cast gives null
            // for a resource of another type; either case falls back to a new container.
            return (Application.Current.TryFindResource("ApplicationContainer") as ApplicationContainer) ?? new ApplicationContainer();
        }

        /// <summary>
        /// Once set, the same container is returned on every later read, even if the application
        /// resources change.
        /// </summary>
        public static ApplicationContainer Default { get { return _default ?? (_default = GetDefaultContainer()); } }

        #endregion

        #region Singletons and Constants

        /// <summary>
        /// Each read returns a new lifetime manager, so every registration that uses Singleton
        /// holds its own instance rather than sharing one.
        /// </summary>
        public static ContainerControlledLifetimeManager Singleton { get { return new ContainerControlledLifetimeManager(); } }
        public static TransientLifetimeManager Transient { get { return new TransientLifetimeManager(); } }

        #endregion

        #region Other Registrations

        /// <summary>
        /// Stored under the name "CurrentWindow", which CurrentWindow reads back; registering again
        /// replaces the stored window.
        /// </summary>
        public void RegisterCurrentWindow(Window instance) { this.RegisterInstance(typeof(Window), "CurrentWindow", instance); }
        public Window CurrentWindow { get { return this.Resolve<Window>("CurrentWindow"); } }

        #endregion

        #region FILES AND DIRECTORIES

        public static string ApplicationDataPath => Quaneren.Core.Constants.QuanerenPatternSmithDataPath;
        public static string InternalLogsPath => Quaneren.Core.Constants.QuanerenPatternSmithModuleDataPath("Logs");
        public static string RecoveryPath => Quaneren.Core.Constants.QuanerenPatternSmithModuleDataPath(RecoveryFolderName);
        public static string CadShotMobilePreviewPath => Quaneren.Core.Constants.QuanerenPatternSmithModuleDataPath("CadShotMobile");
        public static string TempPath => Quaneren.Core.Constants.QuanerenPatternSmithModuleDataPath("Temp");
        /// <summary>
        /// PreviewsPath and the recent-item paths below are instance members, while their
        /// neighbours are static.
        /// </summary>
        public string PreviewsPath => Quaneren.Core.Constants.QuanerenPatternSmithModuleDataPath("Previews");
        /// <summary>
        /// Both recovery files sit in the folder named by RecoveryFolderName under the module data
        /// path.
        /// </summary>
        public static string ProjectRecoveryTable => Path.Combine(RecoveryPath, "projects.table");
        public static string RecoveryPatternEntitiesFileName => Path.Combine(RecoveryPath, "recovery.entities");

        /// <summary>
        /// Fixed retention of 14 days for files in the internal logs folder.
        /// </summary>
        public static int MaximumDaysToKeepLogs => 14;
        public static string ExceptionsFile => Path.Combine(InternalLogsPath, "Exceptions.txt");
        public static string ObjectTrackingReportFile => Path.Combine(InternalLogsPath, "ObjectTrackingReport.txt");

        public static string MainWindowDockingLayoutFile => Path.Combine(ApplicationDataPath, DockingLayoutFileName);
        public static string PatternEditorDockingLayoutFile => Path.Combine(ApplicationDataPath, PatternEditorLayoutFileName);

        public static string SeamAllowancePresetsFile => Path.Combine(ApplicationDataPath, SeamAllowancePresetsFileName);
        public static string SeamAllowancePresetsLogFile => Path.Combine(ApplicationDataPath, "SeamAllowance.presets.log");
        public static string NotchPresetFilePath => Path.Combine(ApplicationDataPath, "Notch.preset");

        public string RecentProjectsFilePath => Path.Combine(ApplicationDataPath, "Projects.recent");
        public string PinnedRecentProjectsFilePath => Path.Combine(ApplicationDataPath, "Projects.recent.pinned");
        public string RecentFoldersFilePath => Path.Combine(ApplicationDataPath, "Folders.recent");
        public string PinnedRecentFoldersFilePath => Path.Combine(ApplicationDataPath, "Folders.recent.pinned");

        /// <summary>
        /// Only the bare file name without its extension is kept. For example, "C:\shots\front.png"
        /// yields ApplicationDataPath\front, and a null or empty name becomes "images.temp", which
        /// yields ApplicationDataPath\images.
        /// </summary>
        public static string GetTemporaryImageFilePath(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                fileName = "images.temp";
            return Path.Combine(ApplicationDataPath, Path.GetFileNameWithoutExtension(fileName));
        }

        #endregion

        /// <summary>
        /// Each read builds a new LogHelper that writes to ExceptionsFile.
        /// </summary>
        public static LogHelper LogHelper => new LogHelper(ExceptionsFile);

        /// <summary>
        /// Resolved through Default; because MainWindow is registered as a singleton, every read
        /// returns the same window.
        /// </summary>
        public static MainWindow MainWindow => Default.Resolve<MainWindow>();
    }
}
