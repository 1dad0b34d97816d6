using System.IO;
using Quaneren.Common.UI.Actipro;
using Quaneren.Core;
using Quaneren.Presentation.Core.DockingInterface;
using Quaneren.Presentation.Core.RibbonInterface;
using Unity;
using Unity.Lifetime;

namespace Plugin.Templates.UI.Composition
{
	/// <summary>
	/// The plug-in's container of its window and of the docking and ribbon managers that window
	/// uses, one of each; Reset drops it when the window closes, so the next session starts anew.
	/// </summary>
	public class ApplicationContainer : UnityContainer
	{
		private static ApplicationContainer _default;

		public ApplicationContainer()
		{
			this.RegisterType<DockingManager, ActiproDockingManager>(Singleton);
			this.RegisterType<RibbonManager, ActiproRibbonManager>(Singleton);
			this.RegisterType<TemplatesWindow>(Singleton);
		}

		public static ApplicationContainer Default => _default ?? (_default = new ApplicationContainer());

		/// <summary>
		/// A new lifetime manager on each read, since one must not be shared between registrations.
		/// </summary>
		public static ContainerControlledLifetimeManager Singleton => new ContainerControlledLifetimeManager();

		public static TemplatesWindow TemplatesWindow => Default.Resolve<TemplatesWindow>();

		public static readonly string PlugInDataFolder = "Templates";

		public static string PlugInDataPath => Constants.QuanerenPatternSmithModuleDataPath(PlugInDataFolder);

		public static string DockingFile => Path.Combine(PlugInDataPath, "Docking.layout");

		/// <summary>
		/// Disposes the container with its window registration; the next Default read builds a
		/// new one.
		/// </summary>
		public static void Reset()
		{
			_default?.Dispose();
			_default = null;
		}
	}
}
