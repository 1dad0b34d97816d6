/*
 * Describes what a discovery host exposes: a title, the device type as a string and as an enum, a
 * settable selected device and a wizard flag.
 */
using Quaneren.Core.CallabexDiscovery;

namespace Quaneren.Common.UI.CallabexDiscovery
{
    public interface ICallabexDiscoveryHost
    {
        string Title { get; }

        ICallabexUdpDevice SelectedDevice { get; set; }
        string DeviceType { get; }

        CallabexDiscoveryConstants.DiscoveryDeviceType CallabexDiscoveryDeviceType { get; }

        bool IsPartOfAnotherWizard { get; set; }
    }
}
