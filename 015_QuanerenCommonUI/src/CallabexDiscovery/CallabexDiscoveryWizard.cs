/*
 * Opens the device discovery wizard as a modal window and reports whether the user picked a
 * device. ShowDeviceStatus first locates one device by IP address behind a cancellable progress
 * dialog. It then passes the found device to PromptForDevice as the starting device, so the wizard
 * skips detection. A cached flag tells whether the current user belongs to the Quaneren domain.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System;
using System.Runtime.CompilerServices;
using Quaneren.Common.UI.Progress;
using Quaneren.Common.UI.Properties;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Core.IO;
using Quaneren.Presentation.Core;

namespace Quaneren.Common.UI.CallabexDiscovery
{
    public static class CallabexDiscoveryWizard
    {
		#region Fields

		/// <summary>
		/// Null until IsQuanerenUser is first read; after that it holds the answer for the rest of
		/// the process, so later domain changes are not seen.
		/// </summary>
		private static bool? _isQuanerenUser;

		#endregion

		#region Properties

		/// <summary>
		/// True when the Windows user domain is "Quaneren", or failing that, when the machine's DNS
		/// domain contains that text, ignoring case.
		/// </summary>
		public static bool IsQuanerenUser
		{
			get
			{
				if (_isQuanerenUser != null)
				{
					return _isQuanerenUser.Value;
				}

				_isQuanerenUser = System.Environment.UserDomainName.Equals("Quaneren", StringComparison.OrdinalIgnoreCase);

				if (!_isQuanerenUser.Value)
				{
					// The DNS domain is only checked when the user domain does not match, and it
					// is a substring match, so any DNS domain containing the text counts.
					var dns = IPGlobalProperties.GetIPGlobalProperties().DomainName;

					_isQuanerenUser = !string.IsNullOrEmpty(dns) && dns.IndexOf("Quaneren", StringComparison.OrdinalIgnoreCase) >= 0;
				}

				return _isQuanerenUser.Value;
			}
		}

		#endregion

		#region Wizard launchers

		public static bool PromptForDevice(out ICallabexUdpDevice selectedDevice, Window ownerWindow, CallabexDiscoveryConstants.DiscoveryDeviceType discoveryDeviceType,
			bool startByDiscoveringDevice, ICallabexUdpDevice startingDevice = null, bool isPartOfAnotherWizard = false, bool allowDhcpUse = false)
		{
			// The context gets the caller's ownerWindow as given, possibly null; the active-window
			// fallback below only affects the wizard window's Owner.
			var context = new CallabexDiscoveryWizardContext(ownerWindow, discoveryDeviceType, startByDiscoveringDevice, startingDevice, isPartOfAnotherWizard, allowDhcpUse);

			if (ownerWindow == null)
			{
				ownerWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);
			}

			var window = new WizardWindow()
			{
				DataContext = context,
				Owner = ownerWindow,
				WindowStartupLocation = ownerWindow is null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner
			};

			context.WizardWindow = window;

			// The handler removes itself so the closure holding the context is released, then lets
			// the context clean up whatever the dialog result was.
			EventHandler onClosed = null;
			onClosed = (sender, e) =>
			{
				window.Closed -= onClosed;
				context?.Cleanup();
			};
			window.Closed += onClosed;

			// ShowDialog blocks until the wizard closes; a null result counts as cancelled, and
			// selectedDevice is only set on true.
			var result = window.ShowDialog() ?? false;

			selectedDevice = result ? context.SelectedDevice : null;

			return result;
		}

		public static void ShowDeviceStatus(Window ownerWindow, string deviceIp, CallabexDiscoveryConstants.DiscoveryDeviceType discoveryDeviceType, string appDataDir = null)
		{
			if (!NetworkUtilities.IsValidIpAddress(deviceIp))
			{
				UniformMessageBox.ShowError(ownerWindow, string.Format(Resources.InvalidIpAddress, deviceIp));
				
				return;
			}

			ICallabexUdpDevice callabexDevice = null;

			var dialog = ProgressDialog.Create(ownerWindow, string.Format(Resources.ConnectingTo, deviceIp));

			dialog.ProgressDialog.CancellationToken = new System.Threading.CancellationTokenSource();

			var actual = Task.Factory.StartNew(() =>
			{
				if (string.IsNullOrEmpty(appDataDir))
				{
					callabexDevice = CallabexDiscoveryManager.DiscoverSpecificDevice<ICallabexUdpDevice>(deviceIp, discoveryDeviceType, dialog.ProgressDialog.CancellationToken.Token);
				}
				else
				{
					callabexDevice = CallabexDiscoveryManager.DiscoverSpecificDevice<ICallabexUdpDevice>(deviceIp, discoveryDeviceType, appDataDir, dialog.ProgressDialog.CancellationToken.Token);
				}
			},
					dialog.ProgressDialog.CancellationToken.Token);

			// Blocks until the discovery task ends or the user cancels; callabexDevice is written
			// by the task and only read after this returns.
			dialog.ShowDialog(actual);

			if (callabexDevice == null)
			{
				// A cancelled search ends quietly; only a search that ran without finding the
				// device shows an error.
				if (!dialog.ProgressDialog.CancellationToken.IsCancellationRequested)
				{
					UniformMessageBox.ShowError(ownerWindow, string.Format(Resources.UnableToConnect, deviceIp));
				}

				return;
			}

			// startByDiscoveringDevice is false and a device is given, so the context skips
			// detection; the returned choice is discarded.
			PromptForDevice(out var _, ownerWindow, discoveryDeviceType, false, callabexDevice, false);
		}

		#endregion
	}

}
