/*
 * Unity container that wires the part library's main window services. The constructor registers
 * the docking manager, ribbon manager and help model as singletons under the MainWindow name, and
 * builds Help from that same named ribbon manager. A lazily created shared container is reached
 * through Default, and MainWindow resolves the library window from it. The container also holds
 * the current window and derives the docking layout path from the preferences folder.
 */
using System.IO;
using System.Windows;
using Quaneren.Common.UI.Actipro;
using Quaneren.Core.Entities.Parts;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.RibbonInterface;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace Quaneren.PartLibrary.Composition
{
    public class ApplicationContainer : UnityContainer
    {
        public static readonly string MainWindowRegistrationName = nameof (MainWindow);

        private static ApplicationContainer _default;

        public ApplicationContainer()
        {
            // Each service is registered under the MainWindow name with a container-controlled
            // lifetime, so resolving it by that name returns one shared instance for each
            // container.
            this.RegisterType<DockingManager, ActiproDockingManager>(MainWindowRegistrationName, Singleton);
            this.RegisterType<RibbonManager, ActiproRibbonManager>(MainWindowRegistrationName, Singleton);
            // The injection constructor gives Help the named singleton RibbonManager registered on
            // the line above, not an unnamed one.
            this.RegisterType<Help.Help>(MainWindowRegistrationName, Singleton, new InjectionConstructor(new ResolvedParameter<RibbonManager>(MainWindowRegistrationName)));
        }

        public static ApplicationContainer Default => _default ?? (_default = new ApplicationContainer());

        /// <summary>
        /// This returns a new manager on every read, so each registration gets its own lifetime
        /// manager object.
        /// </summary>
        public static ContainerControlledLifetimeManager Singleton => new ContainerControlledLifetimeManager();

        public static TransientLifetimeManager Transient => new TransientLifetimeManager();

        public void RegisterCurrentWindow(Window instance)
        {
            // The window is registered as a Window under a fixed name. Registering again replaces
            // the instance that CurrentWindow returns.
            this.RegisterInstance(typeof(Window), "CurrentWindow", instance);
        }

        public Window CurrentWindow => this.Resolve<Window>("CurrentWindow");

        public static LibraryWindow MainWindow
        {
            get
            {
                return Default.Resolve<LibraryWindow>();
            }
        }

        public static string ApplicationDataPath => LibraryPreferences.FolderLocation;

        /// <summary>
        /// If the preferences folder is Prefs, this gives Prefs\docking.layout.
        /// </summary>
        public static string DockingFile => Path.Combine(ApplicationDataPath, "docking.layout");
    }
}
