/*
 * Holds the Unity container that supplies the plugin's docking manager, ribbon manager, main
 * window and help object, plus the static file locations the plugin uses. Default builds one
 * container on first access and returns that same one afterwards, and MainWindow resolves through
 * it. The log, exception and docking layout paths all come from the module data path for the
 * plugin's folder name.
 */
namespace Plugin.Revolver.Composition
{
    using System.IO;
    using Quaneren.Common.UI.Actipro;
    using Quaneren.Core;
    using Quaneren.Presentation.Core.DockingInterface;
    using Quaneren.Presentation.Core.RibbonInterface;
    using GalaSoft.MvvmLight;
    using Help;
    using Unity;
    using Unity.Injection;
    using Unity.Lifetime;

    /// <summary>
    /// This class creates a new singleton pattern and allows there to only be one instance of the container of all the VM and views for the app.
    /// </summary>
    public class ApplicationContainer : UnityContainer
    {
        public const string HelpUrl = "https://help.vendor.example/docs/revolver/";

        private static ApplicationContainer _default;

        public ApplicationContainer()
        {
            this.RegisterType<DockingManager, ActiproDockingManager>(Singleton);
            this.RegisterType<RibbonManager, ActiproRibbonManager>(Singleton);

            this.RegisterType<MainWindow>(Singleton);
            // InjectionConstructor picks the Help constructor that takes a RibbonManager and fills
            // it from this container, so Help gets the ActiproRibbonManager registered above.
            this.RegisterType<Revolver.Help.Help>(Singleton, new InjectionConstructor(new ResolvedParameter<RibbonManager>()));
        }

        public static ApplicationContainer Default => _default ??= new ApplicationContainer();

        /// <summary>
        /// Each access creates a new lifetime manager, so every registration gets its own and each
        /// type keeps one instance per container.
        /// </summary>
        public static ContainerControlledLifetimeManager Singleton => new ContainerControlledLifetimeManager();

        public static MainWindow MainWindow => Default.Resolve<MainWindow>();

        public static readonly string PlugInDataFolder = "Revolver";

        public static string PlugInDataPath => Constants.QuanerenPatternSmithModuleDataPath(PlugInDataFolder);

        public static int MaximumDaysToKeepLogs => 30;

        public const string RevolverNameNoVersion = "Revolver";

        public static string LogsPath => Constants.QuanerenPatternSmithModuleDataPath(RevolverNameNoVersion, @"Logs");

        public static string ExceptionsFile => Path.Combine(LogsPath, "Exceptions.txt");

        public static string DockingFile => Path.Combine(PlugInDataPath, "Docking.layout");
    }
}
