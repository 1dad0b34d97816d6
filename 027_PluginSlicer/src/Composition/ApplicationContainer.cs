using System.Windows;
using Quaneren.Common.UI.Actipro;
using Quaneren.Core;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.RibbonInterface;
using Plugin.Slicer.Help;
using Plugin.Slicer.Settings;
using Unity;
using Unity.Injection;
using Unity.Lifetime;
using Unity.Registration;

// ReSharper disable once CheckNamespace
namespace Plugin.Slicer.Composition
{
	/// <summary>
	/// Internal development injection container
	/// </summary>
	public class ApplicationContainer : UnityContainer
	{
		/// <summary>
		/// URL for the help pages
		/// </summary>
		public const string HelpUrl = @"https://help.vendor.example/docs/slicer/";


		/// <summary>
		/// Default static container
		/// </summary>
		private static ApplicationContainer _default;

		/// <summary>
		/// Constructor
		/// </summary>
		public ApplicationContainer()
		{
			// Each registration gets its own lifetime manager from Singleton, so each type
			// resolves to one shared instance per container.
			this.RegisterType<DockingManager, ActiproDockingManager>(Singleton);
			this.RegisterType<RibbonManager, ActiproRibbonManager>(Singleton);
			// Help is built with the RibbonManager resolved from this container, so it shares the
			// singleton registered just above.
			this.RegisterType<Slicer.Help.Help>(Singleton, new InjectionConstructor(new ResolvedParameter<RibbonManager>()));
		}

		/// <summary>
		/// Gets ApplicationContainer object
		/// </summary>
		public static ApplicationContainer Default
		{
			get
			{
				// Lazy creation is not locked; two threads reaching this first could each build a
				// container, and only the last one assigned is kept.
				return _default ?? (_default = new ApplicationContainer());
			}
		}

		/// <summary>
		/// Returns a <c>ContainerControlledLifetimemanager</c>
		/// </summary>
		public static ContainerControlledLifetimeManager Singleton
		{
			get
			{
				// A fresh manager is returned on every get because a lifetime manager instance may
				// back only one registration.
				return new ContainerControlledLifetimeManager();
			}
		}

		/// <summary>
		/// Returns a <c>TransientLifetimemanager</c>
		/// </summary>
		public static TransientLifetimeManager Transient
		{
			get
			{
				return new TransientLifetimeManager();
			}
		}


		/// <summary>
		/// Gets SlicerWindow object
		/// </summary>
		public static SlicerWindow SlicerWindow
		{
			get
			{
				// Resolves through the default container, not through the instance, so a
				// separately constructed container is never used here.
				return (SlicerWindow)Default.Resolve(typeof(SlicerWindow));
			}
		}

		/// <summary>
		/// Tracks the current window
		/// </summary>
		public Window CurrentWindow
		{
			get
			{
				// Resolving before any window has been assigned goes through Unity's resolution of
				// Window instead of returning null.
				return (Window)((IUnityContainer)this).Resolve(typeof(Window), "CurrentWindow");
			}
			set
			{
				// Re-registering under the same name replaces the previous window, so only the
				// most recent assignment is returned.
				this.RegisterInstance(typeof(Window), "CurrentWindow", value);
			}
		}

		/// <summary>
		/// Also the name of the directory under <c>Quaneren.PatternSmithPlugInDataFolder</c> in %APPDATA% and %PROGRAMDATA%
		/// </summary>
		public static readonly string PlugInDataFolder = "Slicer";

		/// <summary>
		/// Gets the path for the plugin's user data
		/// </summary>
		public static string PlugInDataPath
		{
			get
			{
				return Constants.QuanerenPatternSmithModuleDataPath(PlugInDataFolder);
			}
		}

		/// <summary>
		/// Gets name and path of docking layout file
		/// </summary>
		public static string DockingFile
		{
			get
			{
				// Example: a data path of X gives X\Docking.layout; the folder name comes from
				// PlugInDataFolder.
				return System.IO.Path.Combine(PlugInDataPath, "Docking.layout");
			}
		}
	}
}
