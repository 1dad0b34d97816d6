/*
 * Presents one discovered network device to the discovery wizard and exposes lazily created
 * commands for it. The commands open its web diagnostic page, switch projector power, query power
 * state, shut down or restart it, copy its IP address, and launch PuTTY or WinSCP against it.
 * Every command acts on the current Device, which UpdateChangedDevice replaces after a restart so
 * later commands and tooltips target the rediscovered instance. Shutdown and restart waits run on
 * a background task while a modal progress dialog blocks the UI; one cancellation source is given
 * to both the dialog and the wait. Results are reported through message boxes owned by the wizard
 * window and through the ConfigurationRequested, DeviceShutDown and DeviceRestarted events.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Quaneren.Common.UI.Properties;
using Quaneren.Core;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.IO;
using Quaneren.Common.UI.Progress;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Clipboard;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Common.UI.CallabexDiscovery.Screens
{
	public class DetectedDeviceContext : ObservableObject
	{
		/// <summary>
		/// Separator that starts a new bulleted line; it goes before the first power owner as well
		/// as between owners.
		/// </summary>
		private const string BulletSpace = "\n• ";
		/// <summary>
		/// Owner of every message box shown here; progress dialogs are instead parented to
		/// whichever application window is active.
		/// </summary>
		readonly Window _wizardWindow;

		public DetectedDeviceContext(CallabexUdpDevice device, Window wizardWindow)
		{
			Device = device;
			_wizardWindow = wizardWindow;
		}

		/// <summary>
		/// Only UpdateChangedDevice replaces this, and only with a non-null device.
		/// </summary>
		public CallabexUdpDevice Device { get; private set; }

		private RelayCommand _launchDiagnosticCommand;
		private RelayCommand _changeIpCommand;
		private RelayCommand _powerOnCommand;
		private RelayCommand _powerOffCommand;
		private RelayCommand _queryPowerStateCommand;
		private RelayCommand _shutdownControllerCommand;
		private RelayCommand _restartControllerCommand;
		private RelayCommand _displayCallabexSupportedBitsCommand;
		private RelayCommand _copyIpAddressToClipboardCommand;
		private RelayCommand _connectViaSshCommand;
		/// <summary>
		/// Static, so one cached lookup is shared by all instances: null means not searched yet,
		/// and an empty string means searched and not found.
		/// </summary>
		private static string _puttyExe;
		private static string _winScpExe;
		private RelayCommand _connectViaTelnetCommand;
		private RelayCommand _connectViaWinScpCommand;

		/// <summary>
		/// Tests for the interface; the power-on and power-off commands pass Device with `as`,
		/// which yields null for any other device type.
		/// </summary>
		public bool IsProjectorController
		{
			get { return Device is IProjectorController; }
		}

		public string RestartToolTip
		{
			// The tooltip format receives the category name, serial number and IP address string,
			// in that order.
			get { return string.Format(Quaneren.Presentation.Core.Properties.ToolTips.RestartDeviceToolTip, Device.DeviceCategoryName, Device.SerialNumber, Device.IpAddressStr); }
		}

		public string ShutdownToolTip
		{
			get { return string.Format(Quaneren.Presentation.Core.Properties.ToolTips.ShutdownDeviceToolTip, Device.DeviceCategoryName, Device.SerialNumber, Device.IpAddressStr); }
		}

		public RelayCommand LaunchDiagnosticCommand
		{
			get { return _launchDiagnosticCommand ?? (_launchDiagnosticCommand = new RelayCommand(LaunchDiagnosticInterface, CanLaunchDiagnosticInterface)); }
		}

		/// <summary>
		/// Has three outcomes. With no web server support it shows the unsupported error. If the
		/// address is not visible it shows the not-accessible error. Otherwise it opens
		/// PresentationUrl in the default handler, but only when the URL parses as an absolute http
		/// or https URI. The first check repeats the command's CanExecute so direct calls behave
		/// the same.
		/// </summary>
		private void LaunchDiagnosticInterface()
		{
			if (!CanLaunchDiagnosticInterface())
			{
				UniformMessageBox.ShowError(_wizardWindow, Resources.DiagnosticInterfaceUnsupported, MessageBoxButton.OK);
			}
			else if (Device.IsIpAddressVisible())
			{
				Uri presentationUri;
				// The scheme test keeps Process.Start to web addresses: a file: or other-scheme
				// URL falls through to the unsupported error.
				if (Uri.TryCreate(Device.PresentationUrl, UriKind.Absolute, out presentationUri)
					&& (presentationUri.Scheme == Uri.UriSchemeHttp || presentationUri.Scheme == Uri.UriSchemeHttps))
				{
					Process.Start(presentationUri.AbsoluteUri);
				}
				else
				{
					UniformMessageBox.ShowError(_wizardWindow, Resources.DiagnosticInterfaceUnsupported, MessageBoxButton.OK);
				}
			}
			else
			{
				UniformMessageBox.ShowError(_wizardWindow, Resources.DeviceNotAccessable, MessageBoxButton.OK);
			}
		}

		private bool CanLaunchDiagnosticInterface()
		{
			return Device.SupportsWebServer;
		}

		public event EventHandler ConfigurationRequested;

		public RelayCommand ChangeIpCommand
		{
			get { return _changeIpCommand ?? (_changeIpCommand = new RelayCommand(ChangeIp)); }
		}

		/// <summary>
		/// Performs no IP change itself; a subscriber to ConfigurationRequested is expected to
		/// handle it.
		/// </summary>
		private void ChangeIp()
		{
			ConfigurationRequested?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// CanExecute shared by the three projector power commands: each needs the device's IP
		/// address to be visible.
		/// </summary>
		private bool CanAccessController()
		{
			return Device.IsIpAddressVisible();
		}

		/// <summary>
		/// Any state other than on or off, including ProjectorError, maps to the error text.
		/// </summary>
		private static string QueryStateToString(ProjectorController.ProjectorStateType state)
		{
			switch (state)
			{
				case ProjectorController.ProjectorStateType.ProjectorOn:
					return Resources.ProjectorOn;
				case ProjectorController.ProjectorStateType.ProjectorOff:
					return Resources.ProjectorOff;
				default:
					return Resources.ProjectorErrorState;
			}
		}

		public RelayCommand ProjectorPowerOnCommand
		{
			get
			{
				return _powerOnCommand ??
					   (_powerOnCommand = new RelayCommand(TurnPowerOn, CanAccessController));
			}
		}

		private void TurnPowerOn()
		{
			CallabexProjectorsUtilities.StartupProjector(_wizardWindow, Device as IProjectorController, true, null, null, null);
		}

		public RelayCommand ProjectorPowerOffCommand
		{
			get
			{
				return _powerOffCommand ??
					   (_powerOffCommand = new RelayCommand(TurnProjectorPowerOff, CanAccessController));
			}
		}

		private void TurnProjectorPowerOff()
		{
			CallabexProjectorsUtilities.ShutdownProjector(_wizardWindow, Device as IProjectorController, true, null);
		}

		public RelayCommand QueryProjectorPowerCommand
		{
			get
			{
				return _queryPowerStateCommand ??
					   (_queryPowerStateCommand = new RelayCommand(QueryPowerState, CanAccessController));
			}
		}

		/// <summary>
		/// Builds a power-state message and shows it as an error box for ProjectorError, otherwise
		/// as an information box. When the projector is on and the device supports the owners
		/// property, the message becomes a bulleted list of owners instead. Device must be a
		/// ProjectorController, or the cast below throws InvalidCastException.
		/// </summary>
		private void QueryPowerState()
		{
			string state;

			// Cast clause
			var controller = (ProjectorController)Device;

			ProjectorController.ProjectorStateType theState;

			try
			{
				// Start command group to get best possible results
				CallabexDiscoveryHelpers.StartCommandGroup();

				theState = controller.QueryPowerState();
				state = string.Format(Resources.ProjectorsPowerState, QueryStateToString(theState));
				if ( theState == ProjectorController.ProjectorStateType.ProjectorOn )
				{
					if ( controller.IsCommandSupported(11403528 /*CALLABEX_PROP_PROJECTOR_POWER_OWNERS*/) )
					{
						var projectorPowerOwners = controller.QueryProjectorPowerOwners();
						// A null or empty owner list keeps the plain power-state message. With
						// owners A and B the text becomes the turned-on-by prefix, then "\n• A\n•
						// B".
						if (projectorPowerOwners != null && projectorPowerOwners.Length > 0)
						{
							state = Resources.ProjectorTurnedOnBy
									 + BulletSpace
									 + string.Join(BulletSpace, projectorPowerOwners);
						}
					}
				}
			}
			finally
			{
				// Runs in finally, so the command group is closed even if a query throws; that
				// exception then propagates and no message box is shown.
				CallabexDiscoveryHelpers.EndCommandGroup();
			}

			// theState is always assigned here, because any exception in the try block leaves the
			// method before this point.
			if (theState == ProjectorController.ProjectorStateType.ProjectorError)
				UniformMessageBox.ShowError(_wizardWindow, state, MessageBoxButton.OK);
			else UniformMessageBox.ShowInformation(_wizardWindow, state);
		}

		public RelayCommand ShutdownControllerCommand
		{
			get
			{
				return _shutdownControllerCommand ??
					   (_shutdownControllerCommand = new RelayCommand(ShutdownController, CanShutdownOrRestart));
			}
		}

		/// <summary>
		/// Asks for confirmation, sends the shutdown request, then waits behind a progress dialog
		/// while polling discovery until the device stops answering. It reports success or failure
		/// and raises DeviceShutDown only on success. Declining the confirmation does nothing.
		/// </summary>
		internal void ShutdownController()
		{
			var device = Device;

			if(device == null)
				return;

			if (UniformMessageBox.ShowConfirmation(_wizardWindow,
				string.Format(Resources.ShutDownQuery, device.DeviceCategoryName, device.SerialNumber, device.IpAddressStr),
					MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				device.SendShutdownRequest();

				// The progress dialog gets a 40000 ms (40 s) limit.
				var window =
					ProgressDialog.Create(
						Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive),
						string.Format(Resources.WaitingForShutdown, device.SerialNumber, device.IpAddressStr),
						TimeSpan.FromMilliseconds(40000));
				var didShutdown = false;
				var dialog = window.ProgressDialog;
				dialog.CancellationToken = new CancellationTokenSource();
				// Polls at most 10 times, sleeping 500 ms before each lookup, so about 5 s of
				// sleeping plus lookup time. The first lookup that returns null marks the
				// shutdown. If the device is still found every time, didShutdown stays false.
				var waitTask = Task.Factory.StartNew(() =>
				{
					// Try 10 times to see if our device has turned off
					for (var i = 0; i < 10; i++)
					{
						Thread.Sleep(500);
						var discoveredDevice = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexUdpDevice>(device, dialog.CancellationToken.Token);
						if (discoveredDevice == null)
						{
							didShutdown = true;
							break;
						}
					}
				}, dialog.CancellationToken.Token);
				// Blocks until the dialog closes, so didShutdown is read only after the wait ends.
				window.ShowDialog(waitTask);

				if (didShutdown)
				{
					UniformMessageBox.ShowInformation(_wizardWindow,
						string.Format(Resources.DeviceCanBePowerdOff, device.DeviceCategoryName, device.SerialNumber, device.IpAddressStr));

					// Raised only after the device stopped appearing in discovery.
					DeviceShutDown?.Invoke(this, EventArgs.Empty);
				}
				else
				{
					UniformMessageBox.ShowInformation(_wizardWindow, string.Format(Resources.ShutdownFailed, device.DeviceCategoryName, device.SerialNumber, device.IpAddressStr));
				}
			}
		}

		public event EventHandler DeviceShutDown;
		public event EventHandler<CallabexUdpDevice> DeviceRestarted;

		/// <summary>
		/// CanExecute for both the shutdown and restart commands.
		/// </summary>
		internal bool CanShutdownOrRestart()
		{
			return Device.SupportsCallabexDiscoveryProtocol;
		}

		/// <summary>
		/// A null device is ignored, so a failed rediscovery keeps the previous Device. Otherwise
		/// the swap is followed by a property-change notification with no explicit property name.
		/// </summary>
		public void UpdateChangedDevice(CallabexUdpDevice newDevice)
		{
			if(newDevice != null)
			{
				Device = newDevice;
				RaisePropertyChanged();
			}
		}

		public RelayCommand RestartControllerCommand
		{
			get
			{
				return _restartControllerCommand ??
					   (_restartControllerCommand = new RelayCommand(RestartController, CanShutdownOrRestart));
			}
		}

		/// <summary>
		/// After confirmation, restarts the device and waits for it to reboot on a background task
		/// behind a progress dialog. It then adopts the rediscovered device, reports the result and
		/// raises DeviceRestarted. Declining the confirmation returns before anything is sent.
		/// </summary>
		internal void RestartController()
		{
			if (UniformMessageBox.ShowConfirmation(_wizardWindow,
				string.Format(Resources.RestartDeviceQuery, Device.DeviceCategoryName, Device.SerialNumber, Device.IpAddressStr),
					MessageBoxButton.YesNo) != MessageBoxResult.Yes)
				return;

			var window =
				ProgressDialog.Create(
					Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive),
					string.Format(Resources.RestartingDevice, Device.DeviceCategoryName, Device.SerialNumber, Device.IpAddressStr),
					TimeSpan.FromMilliseconds(40000));

			var dialog = window.ProgressDialog;
			dialog.CancellationToken = new CancellationTokenSource();

			CallabexUdpDevice discoveredDevice = null;
			var waitTask = Task.Factory.StartNew(() =>
			{
				discoveredDevice =
					CallabexDiscoveryManager.RestartDeviceAndWaitForReboot(Device, false, dialog.CancellationToken.Token);
			}, dialog.CancellationToken.Token);
			window.ShowDialog(waitTask);

			// Done before the messages, so they are formatted with the rediscovered device's
			// details whenever one was returned.
			UpdateChangedDevice(discoveredDevice);

			// Only the cancellation flag selects the message; the returned device is not checked
			// here.
			if (dialog.CancellationToken.IsCancellationRequested)
			{
				UniformMessageBox.ShowInformation(_wizardWindow,
					string.Format(Resources.DeviceRestartWaitCanceled, Device.DeviceCategoryName, Device.SerialNumber, Device.IpAddressStr));
			}
			else
			{
				UniformMessageBox.ShowInformation(_wizardWindow,
					string.Format(Resources.DeviceRestartedSuccessfully, Device.DeviceCategoryName, Device.SerialNumber, Device.IpAddressStr));
			}

			// Raised after either message and carries the rediscovered device, which is null if
			// the wait returned none.
			DeviceRestarted?.Invoke(this, discoveredDevice);
		}

		public bool CanDisplayCallabexSupportedBits
		{
			get { return false; }
		}

		public RelayCommand DisplayCallabexSupportedBitsCommand
		{
			get
			{
				return _displayCallabexSupportedBitsCommand ??
					   (_displayCallabexSupportedBitsCommand =
						new RelayCommand(DisplayCallabexSupportedBits, () => CanDisplayCallabexSupportedBits));
			}
		}

		private void DisplayCallabexSupportedBits()
		{
		}

		public RelayCommand CopyIpAddressToClipboardCommand
		{
			get { return _copyIpAddressToClipboardCommand ?? (_copyIpAddressToClipboardCommand = new RelayCommand(CopyIpAddressToClipboard)); }
		}

		private void CopyIpAddressToClipboard()
		{
			ClipboardEx.SetTextQuiet(Device.IpAddressStr, TextDataFormat.Text);
		}

		/// <summary>
		/// Needs a PuTTY path and a device whose type is not CallabexNoDevice; the Telnet command
		/// uses the same test.
		/// </summary>
		public bool CanConnectToPutty
		{
			get { return !string.IsNullOrEmpty(GetPuttyDirectory()) && !Device.IsDeviceType(CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexNoDevice); }
		}

		public RelayCommand ConnectViaSshCommand
		{
			get { return _connectViaSshCommand ?? (_connectViaSshCommand = new RelayCommand(ConnectToPuttyViaSsh, () => CanConnectToPutty)); }
		}

		/// <summary>
		/// Starts PuTTY with "-ssh" and the bare IP address. An error box is shown if Start reports
		/// that no process was started.
		/// </summary>
		public void ConnectToPuttyViaSsh()
		{
			var puttyExe = GetPuttyDirectory();
			var p = new Process
			{
				StartInfo = new ProcessStartInfo(puttyExe, @"-ssh " + Device.IpAddressStr)
			};

			if (!p.Start())
			{
				UniformMessageBox.ShowError(_wizardWindow, string.Format(Resources.UnableToStart, puttyExe), MessageBoxButton.OK);
				return;
			}
		}

		public void ConnectToPuttyViaSsh(string userName, string password)
		{
			var puttyExe = GetPuttyDirectory();
			var p = new Process
			{
				StartInfo = new ProcessStartInfo(puttyExe, @"-ssh " + QuoteArgument(userName + @"@" + Device.IpAddressStr) + @" -pw " + QuoteArgument(password))
			};

			if (!p.Start())
			{
				UniformMessageBox.ShowError(_wizardWindow, string.Format(Resources.UnableToStart, puttyExe), MessageBoxButton.OK);
				return;
			}
		}

		/// <summary>
		/// Wraps a value in double quotes so it reaches the program as one Windows command-line
		/// argument; null is treated as empty and gives "". A run of backslashes is counted and
		/// held back until the next character shows whether it needs escaping.
		/// </summary>
		private static string QuoteArgument(string value)
		{
			var builder = new StringBuilder("\"");
			var backslashes = 0;
			foreach (var c in value ?? string.Empty)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				// Backslashes before a quote are doubled plus one, so the quote stays literal:
				// a\"b becomes a\\\"b. Before any other character they are copied unchanged.
				builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
				backslashes = 0;
				builder.Append(c);
			}
			// Trailing backslashes are doubled so they do not escape the closing quote: C:\dir\
			// becomes "C:\dir\\".
			builder.Append('\\', backslashes * 2);
			return builder.Append('"').ToString();
		}

		/// <summary>
		/// Telnet uses the same PuTTY executable, so its availability is the same as for SSH.
		/// </summary>
		public bool CanConnectViaTelnet
		{
			get { return CanConnectToPutty; }
		}

		public RelayCommand ConnectViaTelnetCommand
		{
			get { return _connectViaTelnetCommand ?? (_connectViaTelnetCommand = new RelayCommand(ConnectToPuttyViaTelnet, () => CanConnectToPutty)); }
		}

		public void ConnectToPuttyViaTelnet()
		{
			var puttyExe = GetPuttyDirectory();
			var p = new Process
			{
				StartInfo = new ProcessStartInfo(puttyExe, @"-telnet " + Device.IpAddressStr)
			};

			if (!p.Start())
			{
				UniformMessageBox.ShowError(_wizardWindow, string.Format(Resources.UnableToStart, puttyExe), MessageBoxButton.OK);
				return;
			}
		}

		/// <summary>
		/// Returns the full path to putty.exe, not a directory. It searches PATH, then the desktop,
		/// then the application base directory, and the first match wins. A failed search caches ""
		/// and is never repeated, because only null triggers a search.
		/// </summary>
		public string GetPuttyDirectory()
		{
			if (_puttyExe == null)
			{
				_puttyExe = FileUtilities.FindExeOnPath("putty.exe");
				if (String.IsNullOrEmpty(_puttyExe))
				{
					// See if they're putty.exe is on the desktop
					_puttyExe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "putty.exe");
					if (!File.Exists(_puttyExe))
					{
						_puttyExe = "";
					}
				}
				if (String.IsNullOrEmpty(_puttyExe))
				{
					// See if near us.
					_puttyExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "putty.exe");
					if (!File.Exists(_puttyExe))
					{
						_puttyExe = "";
					}
				}
			}

			return _puttyExe;
		}

		public string GetWinScpExe()
		{
            // Looks up the install registry under the two given names; a null result is stored as
            // "" so the lookup runs only once.
            return _winScpExe ?? (_winScpExe = FileUtilities.FindExeFromInstallRegistry("winscp3", "WinSCP") ?? "");
		}

		public bool CanConnectViaWinScp
		{
			get { return !string.IsNullOrEmpty(GetWinScpExe()) && !Device.IsDeviceType(CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexNoDevice); }
		}

		public RelayCommand ConnectViaWinScpCommand
		{
			get { return _connectViaWinScpCommand ?? (_connectViaWinScpCommand = new RelayCommand(ConnectViaWinScp, () => CanConnectViaWinScp)); }
		}

		public void ConnectViaWinScp()
		{
			// Passes the bare IP address as WinSCP's only argument.
			ConnectViaWinScp(Device.IpAddressStr);
		}

		/// <summary>
		/// The arguments are passed through unchanged, so callers must do any quoting themselves.
		/// </summary>
		public void ConnectViaWinScp(string arguments)
		{
			var winScpExe = GetWinScpExe();
			var p = new Process
			{
				StartInfo = new ProcessStartInfo(winScpExe, arguments)
			};

			if (!p.Start())
			{
				UniformMessageBox.ShowError(_wizardWindow, string.Format(Resources.UnableToStart, winScpExe), MessageBoxButton.OK);
				return;
			}
		}
	}
}
