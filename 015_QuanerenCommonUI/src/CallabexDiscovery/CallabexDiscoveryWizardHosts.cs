/*
 * Discovery hosts that each fix the device type filter and the label for one kind of device,
 * without the wizard context. Each sealed subclass returns a constant pair, and the base class
 * holds the selected device and derives the title from it. Vision|Projector and
 * TableController|MotionController are combined flag values, while the all-devices host uses its
 * own flag.
 */
using Quaneren.Core.CallabexDiscovery;

namespace Quaneren.Common.UI.CallabexDiscovery
{
	public abstract class DiscoveryHost : ICallabexDiscoveryHost
	{
		/// <summary>
		/// Empty until a device is selected; after that it is the device's own ToString text.
		/// </summary>
		public string Title => (SelectedDevice == null) ? "" : SelectedDevice.ToString();

		public abstract string DeviceType { get; }

		public ICallabexUdpDevice SelectedDevice { get; set; }

		public abstract CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType { get; }

		public bool IsPartOfAnotherWizard { get; set; }

		public DiscoveryHost()
		{
			IsPartOfAnotherWizard = false;
		}
	}

	public sealed class VisionCallabexDiscoveryHost : DiscoveryHost
	{
		public override string DeviceType => VisionSystemDevice.DeviceTypeString;

		public override CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision;
	}

	public sealed class VisionProjectorCallabexDiscoveryHost : DiscoveryHost
	{
		public override string DeviceType => VisionProjectorController.DeviceTypeString;

		/// <summary>
		/// Combined flags; CallabexDiscoveryWizardContext.DeviceType maps this same combination to
		/// the same string.
		/// </summary>
		public override CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision | CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector;
	}

	public sealed class ProjectorCallabexDiscoveryHost : DiscoveryHost
	{
		public override string DeviceType => ProjectorController.DeviceTypeString;

		public override CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector;
	}

	public sealed class SmrtScreenCallabexDiscoveryHost : DiscoveryHost
	{
		public override string DeviceType => SmrtScreenDevice.DeviceTypeString;

		public override CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexSmrtScreen;
	}

	public sealed class TableControllerCallabexDiscoveryHost : DiscoveryHost
	{
		public override string DeviceType => CallabexTableController.DeviceTypeString;

		public override CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController;
	}

	public sealed class MotionControllerCallabexDiscoveryHost : DiscoveryHost
	{
		public override string DeviceType => CallabexMotionController.DeviceTypeString;

		public override CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexMotionController;
	}

	public sealed class CallabexControllersCallabexDiscoveryHost : DiscoveryHost
	{
		/// <summary>
		/// A fixed literal label, unlike the other hosts, which read a DeviceTypeString constant;
		/// the wizard context would give the generic string for this flag pair.
		/// </summary>
		public override string DeviceType => "Kinematix Table & Motion Controllers";

		public override CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexTableController | CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexMotionController;
	}

	public sealed class AllDevicesCallabexDiscoveryHost : DiscoveryHost
	{
		public override string DeviceType => CallabexUdpDevice.GenericDeviceTypeString;

		/// <summary>
		/// Uses the dedicated all-devices flag rather than an OR of the others, together with the
		/// generic label.
		/// </summary>
		public override CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType => CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexAllDevices;
	}
}
