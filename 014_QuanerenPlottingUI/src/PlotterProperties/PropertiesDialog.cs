/*
 * View model for a plotter's properties dialog. The constructor copies connection, projector and
 * label printer settings from the given plotter and picks a type-specific editor for PlotterView.
 * MakePlotter validates the TCP/IP address and asks PlotterView to build a replacement plotter. It
 * sends mount point offsets when they differ from the current plotter's, then stores the result in
 * Plotter. Commands test the TCP/IP connection, rerun discovery (which can replace Plotter and
 * rebuild the editor) and show projector status. UI actions use the currently active application
 * window as owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;

using Quaneren.Common.UI.CallabexDiscovery;
using Quaneren.Common.UI.Progress;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Plotting.Connections;
using Quaneren.Plotting.Info;
using Quaneren.Plotting.Plotters;
using Quaneren.Plotting.UI.DiscoveryWizard;
using Quaneren.Plotting.UI.DiscoveryWizard.States;
using Quaneren.Plotting.UI.Properties;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

using GalaSoft.MvvmLight.CommandWpf;
using Window = System.Windows.Window;

namespace Quaneren.Plotting.UI.PlotterProperties
{
	public class PropertiesDialog : ObservableObject
	{
		public static readonly object PlotterPropertiesDialogKey = new object();

		/// <summary>
		/// Only plotter is null-checked here; settingsSource and versionList are stored as given
		/// and passed on to the editor and the discovery dialog.
		/// </summary>
		public PropertiesDialog(
			Plotter plotter,
			IPresentationSettingsSource settingsSource,
			MachineVersionList versionList)
		{
			_settingsSource = settingsSource;
			_versionList = versionList;

			Plotter = plotter ?? throw new ArgumentNullException(nameof(plotter));
			
			// The backing fields are set directly, so the projector power toggle in the
			// ConnectToProjector setter does not run during construction.
			_connectToProjector = plotter.IsPickupProjectorEnabled;
			_connectToLabelPrinter = plotter.EnableLabelPrinter;

			SetConnectionInfo();
			SetPlotterView();
		}

		/// <summary>
		/// Fills the TCP/IP fields only when the channel is TCP/IP. Otherwise the checkbox, address
		/// and port keep their previous values, which also holds when RenewConnection calls this
		/// again.
		/// </summary>
		private void SetConnectionInfo()
		{
			if (Plotter.ConnectionInfo.ChannelInfo is TcpIPChannelInfo info)
			{
				IsTcpIpChecked = true;
				TcpIpAddress = info.Address;
				_tcpPort = info.Port;
			}
		}

		/// <summary>
		/// Only a rectangular plotter gets an editor. For other types PlotterView keeps its
		/// previous value (null on the first call), and MakePlotter then returns null.
		/// </summary>
		private void SetPlotterView()
		{
			if (Plotter is QuanerenRectangularPlotter plotter)
			{
				PlotterView = new QuanerenPlotter(plotter, _settingsSource);
			}
		}

		/// <summary>
		/// Uses the stored port, which is -1 until a TCP/IP channel or a successful test sets it.
		/// </summary>
		private ChannelInfo GetChannelInfo()
		{
			if (IsTcpIpChecked)
			{
				return new TcpIPChannelInfo(_tcpIpAddress, _tcpPort);
			}

			return null;
		}

		/// <summary>
		/// Compares the new plotter's mount points with the current Plotter's. A different count
		/// counts as a change, as does a mount point with no match by type and name, or a match
		/// with a different offset. Example: current has A at (0,0) and new has A at (5,0); A
		/// matches by type and name, the offsets differ, so the result is true.
		/// </summary>
		private bool DidAnyMountPointsChange(Plotter plotter)
		{
			if (plotter.MachineInfo == null)
			{
				return false;
			}

			IReadOnlyCollection<MountPoint> machineMps = plotter.MountPoints;
			IReadOnlyCollection<MountPoint> mps = Plotter.MountPoints;

			if (mps.Count != machineMps.Count)
			{
				return true;
			}

			foreach (MountPoint mountPoint in machineMps)
			{
				MountPoint foundMp = mps.FirstOrDefault(
					m => m.MountPointType == mountPoint.MountPointType &&
						 m.Name == mountPoint.Name);

				if (foundMp == null)
				{
					return true;
				}

				if (!foundMp.Offset.Equals(mountPoint.Offset))
				{
					return true;
				}
			}

			return false;
		}

		private void SendMountPointsToPlotter(Plotter plotter)
		{
			var foundWindow = Application.Current.Windows
				.Cast<Window>().FirstOrDefault(w => w.IsActive);

			var progressWindow =
				ProgressDialog.Create(foundWindow, Resources.SendingToolOffsetsTitle);

			// A fresh cancellation source is attached before the send task is created, so
			// canceling the progress dialog reaches the task.
			progressWindow.ProgressDialog.CancellationToken =
				new System.Threading.CancellationTokenSource();

			var task = SendToolOffsetsTask.SendToolOffsets(
				plotter, progressWindow.ProgressDialog.CancellationToken);

			progressWindow.ShowDialog(task);

			if (progressWindow.ProgressDialog.CancellationToken.IsCancellationRequested)
			{
				UniformMessageBox.ShowInformation(
					foundWindow,
					Resources.SendingOfToolOffsetsToPlotterWasCanceled);
			}
		}

		/// <summary>
		/// Attempts to make a new Plotter instance from the properties dialog
		/// and information known from earlier QueryMachineInfo calls.
		/// 
		/// Returns the newly configured Plotter instance, if possible, or null if it could not.
		/// </summary>
		/// <returns>New Plotter instance or null</returns>
		public Plotter MakePlotter()
		{
			// An invalid address stops here with an error, before any plotter is built.
			if (IsTcpIpChecked && !ManualTcpIp.IsAddress(TcpIpAddress))
			{
				UniformMessageBox.ShowError(Resources.InvalidIpAddressError);
				return null;
			}

			// The channel comes from GetChannelInfo, so it is null when TCP/IP is not selected.
			ConnectionInfo connectionInfo =
				Plotter.ConnectionInfo.With(null, channelInfo: GetChannelInfo());

			Plotter newPlotter = PlotterView?.MakePlotter(
				connectionInfo,
				Plotter.MachineInfo,
				Plotter.ControllerSettings);

			if (newPlotter != null)
			{
				// Offsets are sent before Plotter is replaced, because DidAnyMountPointsChange
				// compares against the current Plotter.
				if (DidAnyMountPointsChange(newPlotter))
				{
					SendMountPointsToPlotter(newPlotter);
				}

				newPlotter.IsPickupProjectorEnabled = ConnectToProjector;
				newPlotter.EnableLabelPrinter = ConnectToLabelPrinter;

				Plotter = newPlotter;
			}

			return newPlotter;
		}

		public Plotter Plotter
		{
			get;
			private set;
		}

		/// <summary>
		/// Prefers the queried machine info's type name and falls back to the name from the
		/// connection info.
		/// </summary>
		public String PlotterType =>
			Plotter.MachineInfo == null
			? Plotter.ConnectionInfo.PlotterTypeName
			: Plotter.MachineInfo.PlotterTypeName;

		public IPlotterView PlotterView
		{
			get => _plotterView;
			private set => Set(() => PlotterView, ref _plotterView, value);
		}

		public bool IsTcpIpChecked
		{
			get;
			set;
		}

		public bool IsComPortChecked
		{
			get;
			set;
		}

		public string TcpIpAddress
		{
			get => _tcpIpAddress;
			set
			{
				Set(() => TcpIpAddress, ref _tcpIpAddress, value);
				// The test command's availability depends on the address, so bound controls are
				// told to re-evaluate it.
				TestConnectionCommand.RaiseCanExecuteChanged();
			}
		}

		public string PrinterIpAddress
		{
			get
			{
				return (Plotter.IsThermalInkJetSupported)
					? (Plotter).MachineInfo.TijIpAddress
					: "";
			}

		}

		public bool IsThermalInkJetSupported => Plotter.IsThermalInkJetSupported;

		public string LabelPrinterIpAddress
		{
			get
			{
				return (Plotter.IsLabelPrinterSupported)
					? (Plotter).MachineInfo.LabelPrinterIpAddress
					: string.Empty;
			}
		}

		/// <summary>
		/// Collapsed only when neither a pickup projector nor a label printer is supported.
		/// </summary>
		public Visibility EnableOptionsVisibility =>
			(!Plotter.IsPickupProjectorSupported && !Plotter.IsLabelPrinterSupported)
				? Visibility.Collapsed
				: Visibility.Visible;

		public bool ConnectToLabelPrinter
		{
			get => _connectToLabelPrinter;
			set => Set(() => ConnectToLabelPrinter, ref _connectToLabelPrinter, value);
		}

		public bool ConnectToProjector
		{
			get => _connectToProjector;
			set
			{
				// Set returns true only on a real change, so the projector at the machine info's
				// address is powered on or off only when the value flips.
				if (Set(() => ConnectToProjector, ref _connectToProjector, value))
				{
					var foundWindow = Application.Current.Windows
						.Cast<Window>().FirstOrDefault(w => w.IsActive);
					CallabexProjectorsUtilities.ToggleProjectorPower(
						foundWindow, Plotter.MachineInfo.ProjectorIpAddress, _connectToProjector);
				}
			}
		}

		public string ComPort
		{
			get;
			set;
		}

		public bool IsTestingConnection
		{
			get => _isTestingConnection;
			set
			{
				Set(() => IsTestingConnection, ref _isTestingConnection, value);
				TestConnectionCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Marking a test in progress disables the command. The callback records the port only
		/// after a successful ping with no operation error, shows the result and then clears the
		/// flag.
		/// </summary>
		private void TestConnection()
		{
			IsTestingConnection = true;
			ManualTcpIp.TestConnection(TcpIpAddress, _tcpPort, (q, p, kmxSn, e) =>
			{
				if (e.Reply.Status == IPStatus.Success &&
					q.OperationException == null)
				{
					_tcpPort = p;
				}

				// Invoking through the dispatcher shows the message box on the UI thread. With no
				// application or dispatcher the message is skipped, but the flag below is still
				// cleared.
				Application.Current?.Dispatcher?.Invoke(() =>
				{
					var foundWindow = Application.Current.Windows
						.Cast<Window>().FirstOrDefault(w => w.IsActive);
					UniformMessageBox.ShowInformation(
						foundWindow,
						ManualTcpIp.GetMessageFromCompletedConnectionTest(q, e));
				});

				IsTestingConnection = false;
			});
		}

		private bool CanTestConnection() =>
			ManualTcpIp.IsAddress(TcpIpAddress) && !_isTestingConnection;

		/// <summary>
		/// Created once and cached, so the same instance receives the RaiseCanExecuteChanged calls.
		/// </summary>
		public RelayCommand TestConnectionCommand =>
			_testConnectionCommand ?? (_testConnectionCommand =
				new RelayCommand(TestConnection, CanTestConnection));

		/// <summary>
		/// Opens discovery prefilled with the current plotter's connection, machine info,
		/// controller settings, name and a copy of its mount points.
		/// </summary>
		private void RenewConnection()
		{
			Plotter plotter = Plotter;

			var foundWindow = Application.Current.Windows
				.Cast<Window>().FirstOrDefault(w => w.IsActive);
			var dialog = new DiscoveryDialog(
				foundWindow,
				_settingsSource,
				_versionList)
			{
				DiscoveredConnectionInfo = plotter.ConnectionInfo,
				DiscoveredMachineInfo = plotter.MachineInfo,
				DiscoveredControllerSettings = plotter.ControllerSettings,
				OriginalName = plotter.ConnectionInfo.Name,
				DiscoveredMountPoints = new List<MountPoint>(plotter.MountPoints)
			};

			dialog.ShowDialog();

			plotter = dialog.DiscoveredPlotter;
			// Without a discovered plotter nothing changes. Otherwise the connection fields and
			// the editor are rebuilt from the new plotter.
			if (plotter != null)
			{
				Plotter = plotter;
				SetConnectionInfo();
				SetPlotterView();
				RaisePropertyChanged();
			}
		}

		public RelayCommand RenewConnectionCommand =>
			_renewConnectionCommand ?? (_renewConnectionCommand =
				new RelayCommand(RenewConnection));

		private void ProjectorConnection()
		{
			var foundWindow = Application.Current.Windows
				.Cast<Window>().FirstOrDefault(w => w.IsActive);
			CallabexDiscoveryWizard.ShowDeviceStatus(
				foundWindow,
				Plotter.MachineInfo.ProjectorIpAddress,
				CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector,
				null);
		}

		public RelayCommand ProjectorConnectionCommand =>
			_projectorConnectionCommand ??
			(_projectorConnectionCommand =
				new RelayCommand(ProjectorConnection));

		private IPlotterView _plotterView;
		private string _tcpIpAddress;
		private int _tcpPort = -1;
		private bool _connectToLabelPrinter;
		private bool _connectToProjector;
		private bool _isTestingConnection;

		private readonly MachineVersionList _versionList;

		private RelayCommand _testConnectionCommand;
		private RelayCommand _renewConnectionCommand;
		private RelayCommand _projectorConnectionCommand;

		private readonly IPresentationSettingsSource _settingsSource;
	}
}
