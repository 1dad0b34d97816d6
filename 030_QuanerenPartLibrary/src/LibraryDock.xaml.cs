using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Quaneren.Core.IO;
using Quaneren.PartLibrary.Composition;
using Quaneren.Presentation.Core.DockingInterface;
using Unity;

namespace Quaneren.PartLibrary
{
	/// <summary>
	/// Interaction logic for LibraryDock.xaml
	/// </summary>
	public partial class LibraryDock : UserControl
	{

		public LibraryDock()
		{
			InitializeComponent();

			// In the designer the dock site is not hooked up, so no registration handler runs
			// there.
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			MainDockSite.WindowRegistered += LibraryDock_WindowRegistered;
		}

		private DockSiteLayoutSerializer _layoutSerializer = new DockSiteLayoutSerializer();

		private static void LibraryDock_WindowRegistered(object sender, DockingWindowEventArgs e)
		{
			// Only windows generated as containers for bound items are handled; a closed one is
			// activated on registration so it shows.
			if (!e.Window.IsContainerForItem)
			{
				return;
			}

			if (!e.Window.IsOpen)
			{
				e.Window.Activate();
			}

		}

		public void LoadLayout()
		{
			try
			{
				// FileMode.Open throws when no layout file exists yet; the catch below then leaves
				// the default layout.
				using var result = FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile, FileMode.Open);
				_layoutSerializer = new DockSiteLayoutSerializer();
				_layoutSerializer.LoadFromStream(result.Stream, MainDockSite);
			}
			catch (Exception)
			{
				//we don't care if this doesn't load. It just sets up the dock site the way the user had it stored. 
			}
		}

		public void SaveLayout()
		{
			// The serializer is made with the dock, so saving works even when LoadLayout failed.
			using var result = FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile, FileMode.Create, FileAccess.Write, FileShare.None);
			if (result.Success)
			{
				_layoutSerializer.SaveToStream(result.Stream, MainDockSite);
			}
		}

		/// <summary>
		/// The tree's selection is the context's selected group; no selection (the library root)
		/// is no selected group.
		/// </summary>
		private void GroupsTreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			var group = e.NewValue as Quaneren.Core.Entities.Parts.PartGroup;
			if (DataContext is LibraryWindowContext context && !ReferenceEquals(context.SelectedGroup, group))
			{
				context.SelectedGroup = group;
			}
		}

		private void LibraryDock_OnLoaded(object sender, RoutedEventArgs e)
		{
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}

			// The shared docking manager gets this dock site before the saved layout is applied to
			// it.
			var mainWindow = ApplicationContainer.Default.Resolve<DockingManager>(ApplicationContainer.MainWindowRegistrationName);
			mainWindow.DockSite = MainDockSite;

			LoadLayout();
		}

	}
}
