using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.DockingInterface;
using Plugin.Templates.UI.Composition;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Quaneren.Common.UI.Properties;
using Unity;

namespace Plugin.Templates.UI
{
	/// <summary>
	/// The docking container of the template editor.
	/// </summary>
	public partial class TemplatesWindowDock
	{
		public static readonly string EditHistorySerializationId = "EditHistory";
		public static readonly string PerformanceStatisticsSerializationId = "PerformanceStatistics";
		public static readonly string ControlCreationSerializationId = "ControlCreation";
		public static readonly string VariablesSerializationId = "Variables";
		public static readonly string ParametersSerializationId = "Parameters";

		private readonly DockSiteLayoutSerializer _layoutSerializer = new DockSiteLayoutSerializer();

		public TemplatesWindowDock()
		{
			InitializeComponent();
			if (DesignerProperties.GetIsInDesignMode(this))
			{
				return;
			}
			Loaded += TemplatesWindowDock_Loaded;
			TemplatesDockSite.WindowRegistered += MainDockSite_WindowRegistered;

			DockingManager = ApplicationContainer.Default.Resolve<DockingManager>();
			DockingManager.DockSite = TemplatesDockSite;
			DockingManager.ResetLayoutRequested += DockingManager_ResetLayoutRequested;
		}

		public DockingManager DockingManager { get; }

		private static void MainDockSite_WindowRegistered(object sender, DockingWindowEventArgs e)
		{
			if (e.Window.IsContainerForItem && !e.Window.IsOpen)
			{
				e.Window.Activate();
			}
		}

		public void LoadLayout()
		{
			try
			{
				using (var openResult = FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile))
				{
					_layoutSerializer.LoadFromStream(openResult.Stream, TemplatesDockSite);
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				UniformMessageBox.ShowError(e.Message);
			}
		}

		public void SaveLayout()
		{
			try
			{
				using (var openResult = FileUtilities.CallabexOpenStream(ApplicationContainer.DockingFile, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					_layoutSerializer.SaveToStream(openResult.Stream, TemplatesDockSite);
				}
			}
			catch (Exception e)
			{
				Logger.LogException(e);
				UniformMessageBox.ShowError(e.Message);
			}
		}

		private void ResetLayout()
		{
			try
			{
				var layoutBytes = Properties.Resources.TemplatesWindowDock;
				var layoutString = Encoding.UTF8.GetString(layoutBytes);
				_layoutSerializer.LoadFromString(layoutString, TemplatesDockSite);
				SaveLayout();
			}
			catch (Exception)
			{
			}
		}

		private void DockingManager_ResetLayoutRequested(object sender, EventArgs e)
		{
			if (UniformMessageBox.ShowConfirmation(ApplicationContainer.TemplatesWindow, Quaneren.Presentation.Core.Properties.Resources.ResetDockingLayoutConfirmation) == MessageBoxResult.No)
			{
				return;
			}
			ResetLayout();
		}

		private static bool KeepDebugWindows
		{
			get
			{
#if DEBUG
				return true;
#else
				return false;
#endif
			}
		}

		private void TemplatesWindowDock_Loaded(object sender, RoutedEventArgs e)
		{
			Loaded -= TemplatesWindowDock_Loaded;

			if (!File.Exists(ApplicationContainer.DockingFile))
			{
				SaveLayout();
			}
			else
			{
				var serializationIds = new[]
				{
					EditHistorySerializationId,
					ControlCreationSerializationId,
					VariablesSerializationId,
					ParametersSerializationId
				};

				if (DockingUtilities.ValidateLayoutFile(ApplicationContainer.DockingFile, serializationIds))
				{
					LoadLayout();
				}
				else
				{
					SaveLayout();
					UniformMessageBox.ShowInformation(Quaneren.Common.UI.Properties.Resources.ToolWindowAutoResetText);
				}
			}

			if (!KeepDebugWindows)
			{
#pragma warning disable CS0162 // Unreachable code detected
				TemplatesDockSite.ToolWindows.Remove(PerformanceToolWindow);
#pragma warning restore CS0162 // Unreachable code detected
			}
		}
	}
}
