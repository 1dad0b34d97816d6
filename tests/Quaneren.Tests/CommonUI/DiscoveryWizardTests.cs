using System.IO;
using System.Net;
using Quaneren.Core.CallabexDiscovery;
using Xunit;

namespace Quaneren.Tests.CommonUI
{
    /// <summary>
    /// The discovery wizard's screens (their window fields) and its search (the dispatcher it adds devices
    /// through) need WPF, so only the flow's last step runs here: the device that Finish hands to
    /// CallabexDiscoveryUiUtilities.PromptForDevice is saved where its callers look for it.
    /// </summary>
    public class DiscoveryWizardTests
    {
        [Fact]
        public void FinishedDeviceIsHandedToTheCallerAndKeptForTheNextStart()
        {
            // The program's data folder, which exists by the time a device is chosen.
            string appDataDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // A vision board as the search builds it from the board's answer.
            var board = new VisionSystemDevice(new CallabexDiscoveryInfo
            {
                MacAddress = new byte[] { 2, 0, 0x56, 0x69, 0x73, 0x32 },
                DevSig = 0x56697332,
                SupportedBits = 0x04,
                IpAddress = IPAddress.Parse("127.0.0.2"),
                SubnetMask = IPAddress.Any,
                GatewayIp = IPAddress.Any,
                ComputerName = "board",
            }, true);

            try
            {
                CallabexDiscoveryManager.SetAndSaveDiscoveredDevice(board, appDataDir, "Vision.xml");

                Assert.True(CallabexDiscoveryManager.HasDiscoveredDevice(appDataDir, out var handed, "Vision.xml"));
                Assert.Same(board, handed);
                var saved = Assert.Single(CallabexDiscoveryManager.LoadSavedDeviceInfo(appDataDir, "Vision.xml"));
                Assert.Equal(board.MacAddress, saved.MacAddress);
                Assert.Equal(board.IpAddress, saved.IpAddress);
                Assert.Equal(board.Signature, saved.DevSig);
            }
            finally
            {
                CallabexDiscoveryManager.ClearDiscoveredDeviceCache(appDataDir, "Vision.xml");
                Directory.Delete(appDataDir, true);
            }
        }
    }
}
