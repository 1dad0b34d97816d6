/*
 * Runs the plotter discovery wizard as a modal window and exposes what it found. One state manager
 * is created per dialog and becomes the window's DataContext. The dialog's properties read and
 * write that manager directly, so values set before ShowDialog seed the wizard and values read
 * afterwards return the user's choices. When the window closes, its handler detaches itself and
 * asks the manager to clean up.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.Info;
using Quaneren.Presentation.Core.Data;

using AppWindow = Quaneren.Plotting.UI.DiscoveryWizard.Window;

namespace Quaneren.Plotting.UI
{
	public class DiscoveryDialog
	{
		private readonly Window _ownerWindow;
		private readonly DiscoveryWizard.IStateManager _stateManager;

		public DiscoveryDialog(Window ownerWindow, IPresentationUnitSettings settingsSource, MachineVersionList versionList)
		{
			_ownerWindow = ownerWindow;
			_stateManager = new DiscoveryWizard.WindowViewModel(settingsSource, versionList);
		}

		private static void DiscoveryWindow_Closed(object sender, EventArgs e)
		{
			AppWindow window = (AppWindow)sender;

			window.Closed -= DiscoveryWindow_Closed;
			// Cleanup runs only when the DataContext still implements the state manager interface;
			// any other context is left alone.
			if (!(window.DataContext is DiscoveryWizard.IStateManager manager))
				return;
			
			manager.Cleanup();
		}

		public void ShowDialog()
		{
			AppWindow appWindow = new AppWindow()
			{
				DataContext = _stateManager,
				Owner = _ownerWindow,
				WindowStartupLocation = (_ownerWindow != null) ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen
			};

			// This is set before ShowDialog, which blocks until the window closes, so the manager
			// holds the window for the whole session.
			_stateManager.DiscoveryWindow = appWindow;
			appWindow.Closed += DiscoveryWindow_Closed;
			
			// The dialog result is ignored, and callers read the outcome from the properties
			// instead.
			appWindow.ShowDialog();
		}

		public Plotter DiscoveredPlotter
		{
			get
			{
				return _stateManager.SelectedPlotter;
			}
		}

		public ConnectionInfo DiscoveredConnectionInfo
		{
			get
			{
				return _stateManager.SelectedConnectionInfo;
			}
			set
			{
				_stateManager.SelectedConnectionInfo = value;
			}
		}

		public QueryMachineInfoResult DiscoveredMachineInfo
		{
			get
			{
				return _stateManager.MachineInfo;
			}
			set
			{
				_stateManager.MachineInfo = value;
			}
		}

		public QueryControllerSettingsResult DiscoveredControllerSettings
		{
			get
			{
				return _stateManager.ControllerSettings;
			}
			set
			{
				_stateManager.ControllerSettings = value;
			}
		}

		public List<MountPoint> DiscoveredMountPoints
		{
			get
			{
				return _stateManager.MountPoints;
			}
			set
			{
				_stateManager.MountPoints = value;
			}
		}

		public string OriginalName
		{
			get
			{
				return _stateManager.OriginalName;
			}
			set
			{
				_stateManager.OriginalName = value;
			}
		}
	}
}
