/*
 * Holds the state shared by the discovery wizard screens and picks the first screen from the
 * starting device. The constructor checks in order. A missing device, or a request to discover,
 * leads to detection. A missing IP or subnet mask shows an error and then detection. A visible IP
 * address goes to the finish screen. Protocol support leads to IP configuration. Anything else
 * shows an error and then detection. Cleanup tells the current screen it is hidden before base
 * cleanup runs.
 */
using System.CodeDom;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Quaneren.Common.UI.Properties;
using Quaneren.Common.UI.WizardFramework.Navigation;
using Quaneren.Common.UI.WizardFramework;
using System.Windows;
using Quaneren.Core.CallabexDiscovery;
using Quaneren.Presentation.Core;

namespace Quaneren.Common.UI.CallabexDiscovery
{
	/// <summary>
	/// This is the context of the callabex discovery wizard. All the parts of this
	/// wizard use the context and communicate through here.
	/// 
	/// The wizard is started from the CallabexDiscoveryWizard.PromptForDevice
	/// static method.
	/// </summary>
	public class CallabexDiscoveryWizardContext : ScreenHost, ICallabexDiscoveryHost
	{
		#region Constructor

		public CallabexDiscoveryWizardContext(Window wizardWindow, CallabexDiscoveryConstants.DiscoveryDeviceType discoveryDeviceType,
			bool startByDiscoveringDevice, ICallabexUdpDevice startingDevice, bool isPartOfAnotherWizard, bool allowDhcpUse = false)
			: base(wizardWindow)
		{
			CallabexDiscoveryDeviceType = discoveryDeviceType;
			IsPartOfAnotherWizard = isPartOfAnotherWizard;

			// startByDiscoveringDevice wins over a given device, so a caller can supply a device
			// and still force detection.
			if (startingDevice == null || startByDiscoveringDevice)
			{
				SetCurrentScreen(new Screens.Detection(this, allowDhcpUse));
			}
			else
			{
				if (string.IsNullOrEmpty(startingDevice.IpAddressStr) ||
				string.IsNullOrEmpty(startingDevice.SubnetMaskStr))
				{
					// The message is formatted with the device itself, so its ToString text
					// appears in it.
					UniformMessageBox.ShowError(wizardWindow, string.Format(Resources.UnableToConnect, startingDevice));

					SetCurrentScreen(new Screens.Detection(this, allowDhcpUse));
				}
				else if (startingDevice.IsIpAddressVisible())
				{
					SelectedDevice = startingDevice;

					// The same isPartOfAnotherWizard value fills both of these FinishDetection
					// flags.
					SetCurrentScreen(new Screens.FinishDetection(this, isPartOfAnotherWizard, isPartOfAnotherWizard, allowDhcpUse));
				}
				else if (startingDevice.SupportsCallabexDiscoveryProtocol)
				{
					SelectedDevice = startingDevice;

					// GetDevice turns the starting device into a concrete CallabexUdpDevice, since
					// it may be a container of devices.
					SetCurrentScreen(new Screens.IpConfig(this, new Screens.DetectedDeviceContext(GetDevice(startingDevice), wizardWindow), true, false, null, allowDhcpUse));
				}
				else
				{
					UniformMessageBox.ShowError(wizardWindow, string.Format(Resources.CallabexDiscoveryNotSuppprtedError, startingDevice.DeviceCategoryName));

					SetCurrentScreen(new Screens.Detection(this, allowDhcpUse));
				}
			}
		}

		#endregion

		#region ScreenHost overrides

		/// <summary>
		/// The navigation controls are built on first read, bound to this context, and reused
		/// afterwards.
		/// </summary>
		public override object NavigationView => _view ?? (_view = new NavigationControls() { DataContext = this });

		private object _view = null;

		public override void Cleanup()
		{
			CurrentScreen?.OnScreenHidden();

			base.Cleanup();
		}

		#endregion

		#region ICallabexDiscoveryHost implementation

		public string Title => Resources.DiscoveryWizardTitle;

		public ICallabexUdpDevice SelectedDevice { get; set; }

		public CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType { get; set; }

		public bool IsPartOfAnotherWizard { get; set; }

		public string DeviceType
		{
			get
			{
				// Flag combinations must match exactly: Vision|Projector maps to the combined
				// controller string, while any other pair, such as
				// TableController|MotionController, falls to the generic string.
				switch (CallabexDiscoveryDeviceType)
				{
					case CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision:
						return VisionSystemDevice.DeviceTypeString;

					case CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector:
						return ProjectorController.DeviceTypeString;

					case CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision | CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector:
						return VisionProjectorController.DeviceTypeString;

					case CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexSmrtScreen:
						return SmrtScreenDevice.DeviceTypeString;

					case CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController:
						return CallabexTableController.DeviceTypeString;

					case CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexMotionController:
						return CallabexMotionController.DeviceTypeString;

					default:
						return CallabexUdpDevice.GenericDeviceTypeString;
				}
			}
		}

		#endregion

		#region Helpers

		private static CallabexUdpDevice GetDevice(ICallabexUdpDevice device)
		{
			// A container yields its first device, and First throws if the container is empty; any
			// other implementation breaks into an attached debugger and returns null.
			switch (device)
			{
				case CallabexUdpDevice callabex:
					return callabex;

				case ICallabexUdpDeviceContainer container:
					return container.GetDevices().First();

				default:
					Debugger.Break();
					return null;
			}
		}

		#endregion
	}
}
