/*
 * Runs a network search for CALLABEX table controllers, turns each one found into a connection
 * entry with a TCP/IP channel and a plotter type, and passes on only those whose health status
 * passes a bit-mask check. FindPlotterConnectionsAsync builds a results collection with DeviceFunc
 * as its device-to-entry factory and a selector back to the device, watches that collection for
 * additions, then starts the search. Entries reach the caller one by one through the progress
 * object as they are added. The returned task only marks the search itself.
 */
namespace Quaneren.Plotting.Channels
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;

	using Quaneren.Core.CallabexDiscovery;
	using Quaneren.Plotting.Connections;
	using Quaneren.Plotting.Info;
	using CallabexDiscoveryConstants = Quaneren.Core.CallabexDiscovery.CallabexDiscoveryConstants;
	using CallabexDiscoveryHelpers = Quaneren.Core.CallabexDiscovery.CallabexDiscoveryHelpers;
	using CallabexUdpDevice = Quaneren.Core.CallabexDiscovery.CallabexUdpDevice;
	using CallabexTableController = Quaneren.Core.CallabexDiscovery.CallabexTableController;
	using DiscoveryDeviceType = Quaneren.Core.CallabexDiscovery.CallabexDiscoveryConstants.DiscoveryDeviceType;
	using TcpIPChannelInfo = Quaneren.Plotting.Info.TcpIPChannelInfo;

	/// <summary>
	/// Searches the network for CALLABEX tables and reports each acceptable one as a connection entry.
	/// </summary>
	public class CallabexDiscoveryDetection
	{
		#region CallabexConnectionInfo
		/// <summary>
		/// Keeps the discovered device next to the connection data, so the health check and the
		/// results collection's selector can reach it from the entry.
		/// </summary>
		private class CallabexConnectionInfo : ConnectionInfo
		{
			public CallabexUdpDevice Device { get; private set; }

			/// <summary>
			/// The connection name is passed for both name arguments of the base, the device
			/// category is derived from the plotter type, and the controller is always Kinematix.
			/// </summary>
			internal CallabexConnectionInfo(string connectionName, ChannelInfo channelInfo, QuanerenPlotterType plotterType, CallabexUdpDevice callabexDevice)
				: base(connectionName, connectionName, channelInfo, plotterType, QuanerenPlotterTypeSupport.PlotterTypeToDeviceCategory(plotterType), QuanerenController.Kinematix)
			{
				this.Device = callabexDevice;
			}
		}

		/// <summary>
		/// Builds the entry for one device: its IP string with the fixed port 9023 becomes the
		/// channel, and its serial number becomes the connection name.
		/// </summary>
		private static CallabexConnectionInfo DeviceFunc(CallabexUdpDevice value)
		{
			var netInfo = new TcpIPChannelInfo(value.IpAddressStr, 9023);
			// A device that is not a CallabexTableController is treated as table type 0 and takes
			// whichever case below matches that value, or Unknown.
			var tableType = (value as CallabexTableController)?.TableType ?? 0;
			QuanerenPlotterType callabexType;
			// Radium and the emulator share one plotter type. Unmatched table types become Unknown but
			// are still reported.
			switch (tableType)
			{
				case CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_RADIUM:
				case CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_EMULATOR:
					callabexType = QuanerenPlotterType.QuanerenAdvantageRadium;
					break;
				case CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_ARGON:
					callabexType = QuanerenPlotterType.QuanerenAdvantageArgon;
					break;
				case CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_ADVANTAGE:
					callabexType = QuanerenPlotterType.QuanerenAdvantage;
					break;
				case CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_CARBON:
					callabexType = QuanerenPlotterType.QuanerenCarbon;
					break;
				case CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_M8:
					callabexType = QuanerenPlotterType.QuanerenM8;
					break;
				case CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_M4:
					callabexType = QuanerenPlotterType.QuanerenM4;
					break;
				case CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_7KM3:
					callabexType = QuanerenPlotterType.Quaneren7kM3;
					break;
				case CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_X5:
					callabexType = QuanerenPlotterType.QuanerenX5;
					break;
				default:
					callabexType = QuanerenPlotterType.Unknown;
					break;
			}

			return new CallabexConnectionInfo(value.SerialNumber, netInfo, callabexType, value);
		}
		#endregion CallabexConnectionInfo

		#region CONNECT: Plotter Connections
		public static Task FindPlotterConnectionsAsync(CancellationToken cancellationToken, IProgress<ConnectionInfo> progress)
		{
			// The second argument maps an entry back to its device.
			var deviceList = new CallabexNetworkSearchResults<CallabexConnectionInfo>(DeviceFunc, c => c.Device);
			// The handler is attached before the search starts, so entries added during the search
			// are seen. Only Add actions are handled; removals, replaces and resets are ignored,
			// so an entry already reported is never withdrawn through the progress object.
			deviceList.Devices.CollectionChanged += (sender, args) =>
			{
				if (args.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
				{
					foreach (var n in args.NewItems)
					{
						if (n is CallabexConnectionInfo c)
						{
							var rawHealth = c.Device.CachedHealthStatus;
							// uint.MaxValue always passes; any other status passes only when none
							// of the mask bits are set. Example: 0x00000400 & 0x40330400 = 0x400,
							// so that device is dropped, while a status of 0 passes.
							if (rawHealth == uint.MaxValue || (rawHealth & 0x40330400U) == 0U)
							{
								progress.Report(c);
							}
						}
					}
				}
			};

			// The cancellation token goes to the search helper; cancelling ends the search, not
			// entries already reported.
			return CallabexDiscoveryHelpers.FindCallabexDevicesAsync(DiscoveryDeviceType.CallabexTableController, deviceList, cancellationToken);
		}
		#endregion CONNECT: Plotter Connections
	}
}
