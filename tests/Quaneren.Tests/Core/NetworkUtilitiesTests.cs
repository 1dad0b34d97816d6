/*
 * Checks the address rules in NetworkUtilities using IPv4 strings and IPAddress values, without
 * touching the network. One test covers single addresses, masks and an empty gateway. The other
 * checks that a gateway has to share the device's subnet under the given mask.
 */
using System.Net;
using Quaneren.Core.IO;
using Xunit;

namespace Quaneren.Tests.Core
{
    /// <summary>
    /// The address rules the device IP configuration screen applies before changing a device.
    /// </summary>
    public class NetworkUtilitiesTests
    {
        [Fact]
        public void AddressesAndMasksADeviceCanTake()
        {
            Assert.True(NetworkUtilities.IsValidIpAddress("192.168.10.25"));
            // The unspecified address, the broadcast address, a multicast address and a string of
            // three octets are all rejected.
            Assert.False(NetworkUtilities.IsValidIpAddress("0.0.0.0"));
            Assert.False(NetworkUtilities.IsValidIpAddress("255.255.255.255"));
            Assert.False(NetworkUtilities.IsValidIpAddress("239.1.1.1"));
            Assert.False(NetworkUtilities.IsValidIpAddress("192.168.10"));

            Assert.True(NetworkUtilities.IsValidSubnetMask("255.255.255.0"));
            Assert.True(NetworkUtilities.IsValidSubnetMask("255.255.254.0"));
            Assert.False(NetworkUtilities.IsValidSubnetMask("255.0.255.0"));
            Assert.False(NetworkUtilities.IsValidSubnetMask("0.0.0.0"));

            // An empty gateway is accepted only when the second argument is true.
            Assert.True(NetworkUtilities.IsValidGatewayIp("", true));
            Assert.False(NetworkUtilities.IsValidGatewayIp("", false));
        }

        [Fact]
        public void GatewayMustLieInTheDeviceSubnet()
        {
            var device = IPAddress.Parse("10.20.30.40");
            var mask = IPAddress.Parse("255.255.255.0");

            Assert.True(NetworkUtilities.IsGatewayAddressVisible(device, mask, "10.20.30.1"));
            Assert.False(NetworkUtilities.IsGatewayAddressVisible(device, mask, "10.20.31.1"));
            Assert.True(NetworkUtilities.IsGatewayAddressVisible(device, mask, ""));
            Assert.True(NetworkUtilities.IsGatewayAddressVisible("10.20.30.40", "255.255.0.0", "10.20.31.1"));

            Assert.True(NetworkUtilities.IsGatewayAddressTheDefault(device, mask, IPAddress.Parse("10.20.30.1")));
            Assert.True(NetworkUtilities.IsGatewayAddressTheDefault(device, mask, IPAddress.Any));
            Assert.False(NetworkUtilities.IsGatewayAddressTheDefault(device, mask, IPAddress.Parse("10.20.30.254")));
        }
    }
}
