/*
 * Represents a CALLABEX device whose signature matches no known type and names it from that
 * signature. The constructor turns the four signature bytes into characters, most significant byte
 * first, and formats that text into a resource string.
 */
using Quaneren.Core.Properties;

namespace Quaneren.Core.CallabexDiscovery
{
    internal class UnknownCallabexDevice : CallabexUdpDevice
    {
        public UnknownCallabexDevice(CallabexDiscoveryInfo discoveryInfo, bool deviceHasBeenFound)
                : base(discoveryInfo, deviceHasBeenFound)
        {
            uint tmpSig = discoveryInfo.DevSig;
            Signature = tmpSig;

            char[] charBuff = new char[4] { ' ', ' ', ' ', ' ' };
            // Takes the low byte into the last slot and then shifts right, so the top byte lands
            // first; zero bytes stay as spaces.
            for (int idx = 3; idx >= 0; idx--)
            {
                char c = (char)(tmpSig & 0xFF);
                if (c != 0)
                {
                    charBuff[idx] = c;
                }
                tmpSig >>= 8;
            }

            string deviceSig = new string(charBuff);
            DeviceCategoryName = string.Format(Resources.UnknownCallabexDeviceName, deviceSig);
        }

        public override uint Signature { get; }
        public override CallabexDiscoveryConstants.DiscoveryDeviceType SearchType
        { get { return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexAllDevices; } }
        public override string DeviceCategoryName { get; }
    }
}
