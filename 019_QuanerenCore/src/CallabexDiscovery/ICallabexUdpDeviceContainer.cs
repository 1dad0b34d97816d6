/*
 * Describes a device that groups other devices. It is itself an ICallabexUdpDevice, and it also
 * returns and swaps the concrete CallabexUdpDevice instances it holds.
 */
using System.Collections.Generic;

namespace Quaneren.Core.CallabexDiscovery
{
    public interface ICallabexUdpDeviceContainer : ICallabexUdpDevice
    {
        IReadOnlyCollection<CallabexUdpDevice> GetDevices();

        void ReplaceDeviceInstance(CallabexUdpDevice device);

        void UpdateChangedDevice(CallabexDiscoveryInfo oldDeviceInfo, CallabexUdpDevice newDevice);
    }
}
