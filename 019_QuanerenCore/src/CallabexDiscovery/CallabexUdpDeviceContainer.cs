using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Quaneren.Core.Debugging;
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Logging;
using Quaneren.Core.Machines;
using Quaneren.Core.Properties;

namespace Quaneren.Core.CallabexDiscovery
{
	/// <summary>
	/// Used to perform common operations for an CALLABEX device that has multiple units.
	/// </summary>
	public class CallabexUdpDeviceContainer : ICallabexUdpDeviceContainer, ICallabexUdpDevice, IProjectorController, IVisionSystemDevice
	{
		private readonly CallabexUdpDevice _leadDevice;
		private readonly List<CallabexUdpDevice> _devices = new List<CallabexUdpDevice>();
		private readonly List<IPAddress> _missingDevices = new List<IPAddress>();

		/// <summary>
		/// Starts at uint.MaxValue, which BuildHealthStatusLookup reads as a failed or missing
		/// health query until a real query stores a value.
		/// </summary>
		private uint _cachedHealthStatus = uint.MaxValue;
		private readonly object _cacheLock = new object();

		/// <summary>
		/// Specifies that the device last saw its "X" coordinate set to this value.
		/// </summary>
		private int _previousMinXToRender;

		/// <summary>
		/// Indicates if the device has been set to render the first picture.
		/// </summary>
		private bool _hasSetPreviousMinX;

		private CallabexUdpDeviceContainer(
			CallabexUdpDevice leadDevice,
			IEnumerable<CallabexUdpDevice> otherDevices,
			IEnumerable<IPAddress> missingDevices
		)
		{
			_leadDevice = leadDevice;

			_devices.Add(leadDevice);
			_devices.AddRange(otherDevices);
			_missingDevices.AddRange(missingDevices);
		}

		/// <summary>
		/// Returns true if the specified device acts as a lead-device to additional devices.  The specified device
		/// MUST be a vision or projector device that supports group management AND it MUST be discovered before this
		/// function or it will immediately return false.
		/// </summary>
		public static bool TryCreateContainer( CallabexUdpDevice device, out CallabexUdpDeviceContainer container,
			CancellationToken? cancellationToken = null )
		{
			container = null;

			if( !device.DeviceHasBeenFound )
			{
				return false; // only devices that have been identified are supported here.
			}

			if( !device.IsDeviceType( CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision |
			                          CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector ) )
			{
				return false; // must be a vision or projector device.
			}

			if( !device.IsCommandSupported( 11403270u ) )
			{
				return false; // this device does not support grouping.
			}

			// Get a list of all the IPs that are listed in the various group management keys.
			List<CallabexUdpDevice> otherDevices = new List<CallabexUdpDevice>();
			List<IPAddress> missingDevices = new List<IPAddress>();

			// Addresses may appear under both keys, so duplicates are removed. The lead's own
			// address is also excluded, so it is never looked up as a member.
			var allGroupedIps = device.QueryIpAddressesFromDevice( "GroupedVisionDevices" )
				.Concat( device.QueryIpAddressesFromDevice( "OtherDevices" ) )
				.Distinct()
				.Where( a => !device.HasIpAddress( a.ToString() ) ); // remove the "lead" ip;

			foreach( IPAddress ipAddress in allGroupedIps )
			{
				CallabexUdpDevice otherDev =
					CallabexDiscoveryHelpers.FindCallabexDevice<CallabexUdpDevice>(
						ipAddress,
						CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision | CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector,
						cancellationToken
					);

				// Cancellation is checked after each lookup and discards any partial result.
				if( cancellationToken?.IsCancellationRequested ?? false )
				{
					return false;
				}

				if( otherDev == null )
				{
					missingDevices.Add( ipAddress );
				}
				else
				{
					otherDevices.Add( otherDev );
				}
			}

			// A lead that lists no other addresses is not a group, so no container is made.
			if( !otherDevices.Any() && !missingDevices.Any() )
			{
				return false;
			}

			container = new CallabexUdpDeviceContainer( device, otherDevices, missingDevices );
			return true;
		}

		/// <summary>
		/// Returns true if the specified device acts as a lead-device to additional devices.  The specified device
		/// MUST be a vision or projector device that supports group management AND it MUST be discovered before this
		/// function or it will immediately return false.  Unlike the other tryCreateContainer, this tries to guess
		/// which device would have been searched to find the devices so it is less accurate. 
		/// </summary>
		public static bool TryCreateContainer( IReadOnlyList<CallabexUdpDevice> devices, out CallabexUdpDeviceContainer container,
			CancellationToken? cancellationToken = null )
		{
			container = null;
			CallabexUdpDevice leadDevice = null;
			List<CallabexUdpDevice> otherDevices = new List<CallabexUdpDevice>();

			foreach( var device in devices )
			{
				if( !device.DeviceHasBeenFound
				    || !device.IsDeviceType( CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision |
				                             CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector ) )
				{
					continue; // only devices that have been identified are supported here.
				}

				if( !device.IsCommandSupported( 11403270u ) )
				{
					continue; // this device does not support grouping.
				}

				// The first device that qualifies becomes lead. Later devices sharing its IP, or
				// an IP already added, are dropped.
				if( leadDevice == null ) // first device -> lead device
				{
					leadDevice = device;
					continue;
				}

				if( !device.IpAddress.Equals( leadDevice.IpAddress )
				    && !otherDevices.Any( d => d.IpAddress.Equals( device.IpAddress ) ) )
				{
					otherDevices.Add( device );
				}
			}

			// At least one other device is required. Missing devices cannot be known here, so the
			// missing list is empty.
			if( leadDevice == null || !otherDevices.Any() )
			{
				return false;
			}

			container = new CallabexUdpDeviceContainer( leadDevice, otherDevices, Array.Empty<IPAddress>() );
			return true;
		}

		/// <summary>
		/// <para>Creates a container that is NOT associated with a specific device.</para>
		/// <para>
		/// If the discoveryInfo contains only a single device, the created device is returned directly. If the
		/// discoveryInfo contains multiple items, the container's lead device will be a device marked as a lead device in
		/// the discoveryInfo; if none of the devices are marked as such, the device at index 0 will be assumed as the lead
		/// device.
		/// </para>
		/// </summary>
		/// <param name="discoveryInfo">The items to add to the newly created container.</param>
		/// <returns>A device container created from the <paramref name="discoveryInfo"/> data.</returns>
		public static ICallabexUdpDevice CreateUndiscoveredContainer( CallabexDiscoveryInfo[] discoveryInfo )
		{
			if( discoveryInfo == null || discoveryInfo.Length == 0 )
			{
				return null;
			}

			if( discoveryInfo.Length == 1 ) // Not a multi-device sync.
			{
				return CallabexDiscoveryManager.CreateDevice( discoveryInfo[0], null );
			}

			CallabexUdpDevice leadDevice = null;
			List<CallabexUdpDevice> additionalDevices = new List<CallabexUdpDevice>();

			foreach( CallabexDiscoveryInfo item in discoveryInfo )
			{
				CallabexUdpDevice device = CallabexDiscoveryManager.CreateDevice( item, null );
				if( !device.IsDeviceType( CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision |
				                          CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexProjector ) )
				{
					// One device that is not vision or projector rejects the whole set.
					return null;
				}

				// Only the first device marked lead is used. Any later marked ones join the
				// additional devices.
				if( item.IsLeadDevice && leadDevice == null )
				{
					leadDevice = device;
				}
				else
				{
					additionalDevices.Add( device );
				}
			}

			// If a device was not marked as the lead device in the discovery info, the first device in the list is the lead device.
			if( leadDevice == null )
			{
				// Safe to index because at least two items exist and none became lead.
				leadDevice = additionalDevices[0];
				additionalDevices.RemoveAt( 0 );
			}

			return new CallabexUdpDeviceContainer( leadDevice, additionalDevices, new List<IPAddress>() );
		}

		public CallabexUdpDevice LeadDevice => _leadDevice;

		public CallabexDiscoveryConstants.DiscoveryDeviceType SearchType =>
			_devices.Aggregate( CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexNoDevice, ( type, d ) => d.SearchType | type );

		public bool SupportsCallabexDiscoveryProtocol => _devices.All( d => d.SupportsCallabexDiscoveryProtocol );

		public bool SupportsChangeIP => _devices.All( d => d.SupportsChangeIP );

		public bool SupportsWebServer => _devices.All( d => d.SupportsWebServer );

		public string SubnetMaskStr => _leadDevice.SubnetMaskStr;

		public string IpAddressStr =>
			string.Join(
				",",
				_devices.Select( p => p.IpAddressStr ).Concat( _missingDevices.Select( p => "(" + p + ")" ) )
			);

		public string GetIpAddressStrWithout( IPAddress filter ) =>
			string.Join(
				",",
				_devices.Where( d => !d.IpAddress.Equals( filter ) ).Select( p => p.IpAddressStr )
					.Concat( _missingDevices.Where( a => !a.Equals( filter ) ).Select( p => "(" + p + ")" ) )
			);

		public string SerialNumber => string.Join( ",", _devices.Select( p => p.SerialNumber ) );

		/// <summary>
		/// A result that equals the AllDevices mask is rejected even when it overlaps devType.
		/// </summary>
		public virtual bool IsDeviceType( CallabexDiscoveryConstants.DiscoveryDeviceType devType ) =>
			( SearchType & devType ) != 0 && SearchType != CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexAllDevices;

		public bool DeviceHasBeenFound
		{
			get
			{
				// Throws instead of returning false. Use AllDevicesHaveBeenFound for a
				// non-throwing check that also counts missing IPs.
				if( _devices.Any( p => !p.DeviceHasBeenFound ) )
				{
					throw new InvalidOperationException( "One of the devices in the container has not been discovered." );
				}

				return true;
			}
		}

		public bool AllDevicesHaveBeenFound
		{
			get
			{
				if( _missingDevices.Any() )
				{
					return false;
				}

				if( _devices.Any( p => !p.DeviceHasBeenFound ) )
				{
					return false;
				}

				return true;
			}
		}

		public string DeviceCategoryName
		{
			get
			{
				List<string> names = _devices.Select( d => d.DeviceCategoryName ).Distinct().ToList();
				// Mixed categories fall back to the generic name.
				return names.Count != 1 ? Resources.GenericDeviceTypeName : names[0];
			}
		}

		public IReadOnlyCollection<CallabexUdpDevice> GetDevices() => _devices;

		/// <summary>
		/// Replaces the designated device (based on its discovery data) with the specified one.
		/// </summary>
		public void ReplaceDeviceInstance( CallabexUdpDevice device )
		{
			// Matched by discovery data, so the new instance must describe the same device.
			int indexToReplace = _devices.IndexOf( device, DeviceComparer.Default );
			if( indexToReplace < 0 )
			{
				return;
			}

			_devices[indexToReplace] = device;
		}

		/// <summary>
		/// Updates the device in this container whose discovery data matches the specified old device info to the new
		/// supplied device.
		/// </summary>
		public virtual void UpdateChangedDevice( CallabexDiscoveryInfo oldDeviceInfo, CallabexUdpDevice newDevice )
		{
			CallabexUdpDevice oldDevice = _devices.Find( d => DeviceComparer.Default.Equals( d, oldDeviceInfo ) );
			if( oldDevice == null )
			{
				return;
			}

			// Captured before the swap, so the projector manager can find the entry under its old
			// combined address string.
			string oldIpAddress = IpAddressStr;
			_devices[_devices.IndexOf( oldDevice )] = newDevice;

			if( !oldDevice.HasIpAddress( newDevice.IpAddress ) ) // ip address changed, update other devices in the container.
			{
				void updateIpAddr( CallabexUdpDevice device, string key )
				{
					List<IPAddress> groupedIps =
						device.QueryIpAddressesFromDevice( key ).ToList();

					// Only the first occurrence is swapped, and a device is saved only when it
					// listed the old IP.
					int indexToSwap = groupedIps.IndexOf( oldDevice.IpAddress );
					if( indexToSwap >= 0 )
					{
						groupedIps[indexToSwap] = newDevice.IpAddress;
						device.SaveAddressesToDevice( key, groupedIps );
					}
				}

				foreach( CallabexUdpDevice device in _devices )
				{
					updateIpAddr( device, "GroupedVisionDevices" );
					updateIpAddr( device, "OtherDevices" );
				}
			}

			ProjectorManager.UpdateProjectorAddress( oldIpAddress, this );
		}

		/// <summary>
		/// Returns true if the IP address of all contained devices can be seen by the computer.
		/// </summary>
		public bool IsIpAddressVisible() => _devices.All( d => d.IsIpAddressVisible() );

		public bool IsIpAddressAccessible() => _devices.All( d => d.IsIpAddressAccessible() );

		/// <summary>
		/// Returns true if the device has the specified IP address (if a comma is present, each IP in the list must be present)
		/// </summary>
		public bool HasIpAddress( string ipAddress ) =>
			ipAddress.Split( ',' ).All( address => _devices.Any( p => p.HasIpAddress( address ) ) );

		/// <summary>
		/// Returns true if the device has the specified IP address
		/// </summary>
		public bool HasIpAddress( IPAddress address ) => _devices.Any( d => d.HasIpAddress( address ) );

		/// <summary>
		/// Returns true if the specified command is supported by all the devices.
		/// </summary>
		public bool IsCommandSupported( uint callabexCommand, CancellationToken? cancellationToken = null ) =>
			_devices.All( c => c.IsCommandSupported( callabexCommand, cancellationToken ) );

		/// <summary>
		/// Returns true if the device has, or contains, a projector.
		/// </summary>
		public bool HasProjector() => _devices.Any( d => d.HasProjector() );

		public IReadOnlyList<CallabexDiscoveryInfo> CreateDiscoveryInfo() =>
			_devices.Select( d => new CallabexDiscoveryInfo( d, d == _leadDevice ) ).ToList();

		public Dictionary<string, bool> BuildHealthStatusLookup( uint healthStatus )
		{
			Dictionary<string, bool> lookup = new Dictionary<string, bool>();
			// Union of the valid status bits of every device, because the combined status is an OR
			// of all device statuses.
			uint validMask = _devices.Aggregate( ( uint )0, ( bits, d ) => bits | d.ValidHealthStatusBits );

			foreach( IPAddress missing in _missingDevices )
			{
				lookup.Add( string.Format( Resources.MissingDevicesStatus, missing ), true );
			}

			// uint.MaxValue is the "no usable status" marker, which is also the starting value of
			// the cache. Missing devices are still listed before it.
			if( healthStatus == uint.MaxValue )
			{
				lookup.Add( Resources.ErrorQueryingHealthStatus, true );
			}
			else
			{
				// Walks all 32 bits in turn. After 1 << 31 the shift overflows to 0, which ends
				// the loop.
				for( uint bit = 1; bit != 0; bit <<= 1 )
				{
					// A set bit is reported as unhealthy even when no device lists it in its valid
					// bits.
					if( ( healthStatus & bit ) != 0 )
					{
						lookup.Add( string.Format( Resources.UnhealthyStatusName, CallabexDiscoveryConstants.GetStatusName( bit, this ) ), true );
					}
					else if( ( validMask & bit ) != 0 )
					{
						lookup.Add( string.Format( Resources.HealthyStatusName, CallabexDiscoveryConstants.GetStatusName( bit, this ) ), false );
					}
				}
			}

			return lookup;
		}

		/// <summary>
		/// Queries the specified setting from all the devices.
		/// </summary>
		public string QueryCallabexDiscoverySetting( string key, string defaultValue = "",
			CancellationToken? cancellationToken = null ) =>
			string.Join( ",", _devices.Select( d => d.QueryCallabexDiscoverySetting( key, defaultValue, cancellationToken ) ) );

		public uint CachedHealthStatus
		{
			get
			{
				lock( _cacheLock )
				{
					return _cachedHealthStatus;
				}
			}
			set
			{
				lock( _cacheLock )
				{
					_cachedHealthStatus = value;
				}
			}
		}

		/// <summary>
		/// Queries all the device health statuses and performs a bitwise-or operation.
		/// </summary>
		public uint QueryDeviceHealthStatus( CancellationToken? cancellationToken = null )
		{
			uint status = 0;
			foreach( CallabexUdpDevice device in _devices )
			{
				status |= device.QueryDeviceHealthStatus( cancellationToken );
			}

			CachedHealthStatus = status;
			return status;
		}

		/// <summary>
		/// Returns the value of the specified floating-point (double-precision) key of each device that matches. If the keys
		/// do not match on all devices, the default value is returned.
		/// </summary>
		public double QueryDoubleFromDevice( string key, double defaultValue = 0, CancellationToken? cancellationToken = null )
		{
			List<double> values =
				_devices.Select( d => d.QueryDoubleFromDevice( key, defaultValue, cancellationToken ) ).Distinct().ToList();
			// Consensus rule: the value is used only when all devices return the same one.
			// Otherwise defaultValue is returned. The other typed queries follow the same rule.
			return values.Count != 1 ? defaultValue : values[0];
		}

		public float QueryFloatFromDevice( string key, float defaultValue = 0, CancellationToken? cancellationToken = null )
		{
			List<float> values =
				_devices.Select( d => d.QueryFloatFromDevice( key, defaultValue, cancellationToken ) ).Distinct().ToList();
			return values.Count != 1 ? defaultValue : values[0];
		}

		public int QueryIntFromDevice( string key, int defaultValue = 0, CancellationToken? cancellationToken = null )
		{
			List<int> values =
				_devices.Select( d => d.QueryIntFromDevice( key, defaultValue, cancellationToken ) ).Distinct().ToList();
			return values.Count != 1 ? defaultValue : values[0];
		}

		public bool QueryBoolFromDevice( string key, bool defaultValue = false,
			CancellationToken? cancellationToken = null )
		{
			List<bool> values =
				_devices.Select( d => d.QueryBoolFromDevice( key, defaultValue, cancellationToken ) ).Distinct().ToList();
			return values.Count != 1 ? defaultValue : values[0];
		}

		public Point2d QueryPointFromDevice( string key, Point2d defaultValue, CancellationToken? cancellationToken = null )
		{
			List<Point2d> values = _devices.Select( d => d.QueryPointFromDevice( key, defaultValue, cancellationToken ) )
				.Distinct().ToList();
			return values.Count != 1 ? defaultValue : values[0];
		}

		public string QueryStringFromDevice( string key, string defaultValue = "",
			CancellationToken? cancellationToken = null )
		{
			List<string> values = _devices.Select( d => d.QueryStringFromDevice( key, defaultValue, cancellationToken ) )
				.Distinct().ToList();
			return values.Count != 1 ? defaultValue : values[0];
		}

		/// <summary>
		/// The group address lists are read from the lead only.
		/// </summary>
		public IReadOnlyList<IPAddress> QueryIpAddressesFromDevice( string key, CancellationToken? cancellationToken = null ) =>
			_leadDevice.QueryIpAddressesFromDevice( key, cancellationToken );

		public bool ReadFileFromDevice( string fileName, string deviceFileName,
			CancellationToken? cancellationToken = null ) => _leadDevice.ReadFileFromDevice( fileName, deviceFileName, cancellationToken );

		public bool SaveDoubleToDevice( string key, double value, CancellationToken? cancellationToken = null )
		{
			// True only if every device saved. The loop does not stop early, so every device gets
			// the write. The other Save methods work the same way.
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveDoubleToDevice( key, value, cancellationToken );
			}

			return anySuccess;
		}

		public bool SaveDoubleToDevice( string key, double value, string format, CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveDoubleToDevice( key, value, format, cancellationToken );
			}

			return anySuccess;
		}

		public bool SaveFileToDevice( string fileName, string deviceFileName,
			CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveFileToDevice( fileName, deviceFileName, cancellationToken );
			}

			return anySuccess;
		}

		public bool SaveFileToDevice( string fileName, string deviceFileName, bool useWebServerIfAvail,
			CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveFileToDevice( fileName, deviceFileName, useWebServerIfAvail, cancellationToken );
			}

			return anySuccess;
		}

		public bool SaveFloatToDevice( string key, float value, CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveFloatToDevice( key, value, cancellationToken );
			}

			return anySuccess;
		}

		public bool SaveFloatToDevice( string key, float value, string format, CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveFloatToDevice( key, value, format, cancellationToken );
			}

			return anySuccess;
		}

		public bool SaveIntToDevice( string key, int value, CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveIntToDevice( key, value, cancellationToken );
			}

			return anySuccess;
		}

		public bool SaveBoolToDevice( string key, bool value, CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveBoolToDevice( key, value, cancellationToken );
			}

			return anySuccess;
		}

		public bool SavePointToDevice( string key, Point2d value, string format,
			CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SavePointToDevice( key, value, format, cancellationToken );
			}

			return anySuccess;
		}

		public bool SaveStringToDevice( string key, string value, CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveStringToDevice( key, value, cancellationToken );
			}

			return anySuccess;
		}

		public bool SaveAddressesToDevice( string key, IEnumerable<IPAddress> devices,
			CancellationToken? cancellationToken = null )
		{
			List<IPAddress> addrList = devices.ToList();
			bool anySuccess = true;
			foreach( CallabexUdpDevice d in _devices )
			{
				anySuccess &= d.SaveAddressesToDevice( key, addrList, cancellationToken );
			}

			return anySuccess;
		}

		public Uri UploadImageUri => _leadDevice.BuildWebSiteUri( "cgi-bin/upload-image.py" );

		public bool IsImageInfoConfigured =>
			_devices.OfType<IProjectorController>().All( p => p.ProjectorImageInfo.IsImageInfoConfigured );

		public ProjectorImageInfo ProjectorImageInfo { get; private set; }

		public ProjectorController.ProjectorStateType QueryPowerState( CancellationToken? cancellationToken = null )
		{
			// Reports the first projector's state only. With no projectors, the result is an error
			// state.
			foreach( IProjectorController controller in _devices.OfType<IProjectorController>() )
			{
				return controller.QueryPowerState( cancellationToken );
			}

			return ProjectorController.ProjectorStateType.ProjectorError;
		}

		public bool SetPowerState( ProjectorController.ProjectorStateType projectorState,
			CancellationToken? cancellationToken = null ) =>
			ProjectorManager.ProcessProjectorOperations(
				_devices.OfType<IProjectorController>().ToDictionary( c => c, c => ProjectorManager.ProjectorOperation.Power ),
				projectorState, cancellationToken );

		public bool SetDisplayState( ProjectorController.ProjectorStateType projectorState,
			CancellationToken? cancellationToken = null ) =>
			ProjectorManager.ProcessProjectorOperations(
				_devices.OfType<IProjectorController>().ToDictionary( c => c, c => ProjectorManager.ProjectorOperation.Display ),
				projectorState, cancellationToken );

		public bool SetProjectorImageToColor( System.Windows.Media.Color color, CancellationToken? cancellationToken = null )
		{
			bool success = true;
			foreach( IProjectorController controller in _devices.OfType<IProjectorController>() )
			{
				success &= controller.SetProjectorImageToColor( color, cancellationToken );
			}

			return success;
		}

		public bool SetProjectorImageToSplash( CancellationToken? cancellationToken = null )
		{
			bool success = true;
			foreach( IProjectorController controller in _devices.OfType<IProjectorController>() )
			{
				success &= controller.SetProjectorImageToSplash( cancellationToken );
			}

			return success;
		}

		public bool SetProjectorImageToBlack( CancellationToken? cancellationToken = null )
		{
			bool success = true;
			foreach( IProjectorController controller in _devices.OfType<IProjectorController>() )
			{
				success &= controller.SetProjectorImageToBlack( cancellationToken );
			}

			return success;
		}

		public bool CreateProjectorImageInfo( float tableLength, float tableWidth, float maxToolOffsetX,
			CancellationToken? cancellationToken = null )
		{
			// A single device keeps its own image info unchanged, and no combined rectangle is
			// computed.
			if( _devices.Count == 1 ) // no need to stitch images, pass through
			{
				if( !( _devices[0] is IProjectorController projector ) )
				{
					return false;
				}

				if( projector.CreateProjectorImageInfo( tableLength, tableWidth, maxToolOffsetX, cancellationToken ) )
				{
					ProjectorImageInfo = projector.ProjectorImageInfo;
					return true;
				}

				return false;
			}

			bool allOk = true;
			// Every projector builds its own info first, and the loop keeps going after a failure.
			// Any failure stops the combining.
			foreach( IProjectorController controller in _devices.OfType<IProjectorController>() )
			{
				allOk &= controller.CreateProjectorImageInfo( tableLength, tableWidth, maxToolOffsetX, cancellationToken );
			}

			if( !allOk )
			{
				return false;
			}

			// These must be ordered by y coordinate, otherwise the Image Rectangles might conflict
			List<IProjectorController> sortedProjectors =
				_devices.OfType<IProjectorController>().OrderBy( c => c.ProjectorImageInfo.ProjectorPosition.Y ).ToList();
			// If _devices holds no projectors, this index throws.
			Point2d calculatedTopLeft = sortedProjectors[0].ProjectorImageInfo.TopLeft;
			Point2d calculatedBottomLeft = sortedProjectors[0].ProjectorImageInfo.BottomLeft;
			Point2d calculatedTopRight = sortedProjectors[0].ProjectorImageInfo.TopRight;
			Point2d calculatedBottomRight = sortedProjectors[0].ProjectorImageInfo.BottomRight;
			// The combined rectangle always starts at X 0. Later units are placed to its right in
			// order of increasing Y.
			Rectangle calculatedResolutionRect = new Rectangle(
				0, sortedProjectors[0].ProjectorImageInfo.ImageDisplayRectangle.Y,
				sortedProjectors[0].ProjectorImageInfo.ImageDisplayRectangle.Width,
				sortedProjectors[0].ProjectorImageInfo.ImageDisplayRectangle.Height
			);

			// The first projector in Y order is the anchor, and its rectangle is later moved only
			// by the downward shift.
			sortedProjectors[0].ProjectorImageInfo.TransformedDisplayRectangle = calculatedResolutionRect;

			for( int i = 1; i < sortedProjectors.Count; i++ )
			{
				IProjectorController currUnit = sortedProjectors[i];

				// Pixels per table unit for this projector. For example, a width of 1920 px over
				// an image length of 96 gives 20 px per unit.
				double resX = currUnit.ProjectorImageInfo.ImageDisplayRectangle.Width / currUnit.ProjectorImageInfo.ImageLength;
				double resY = currUnit.ProjectorImageInfo.ImageDisplayRectangle.Height / currUnit.ProjectorImageInfo.ImageHeight;

				// Offsets to calculate where the image should start
				int xSpacing = ( int )Math.Ceiling( ( currUnit.ProjectorImageInfo.BottomLeft.X - calculatedBottomRight.X ) * resX );
				int ySpacing = ( int )Math.Ceiling( ( currUnit.ProjectorImageInfo.BottomLeft.Y - calculatedBottomRight.Y ) * resY );

				// Calculate outter corner points
				calculatedTopLeft = new Point2d( calculatedTopLeft.X, Math.Max( calculatedTopLeft.Y, currUnit.ProjectorImageInfo.TopLeft.Y ) );
				calculatedBottomLeft =
					new Point2d( calculatedBottomLeft.X, Math.Min( calculatedBottomLeft.Y, currUnit.ProjectorImageInfo.BottomLeft.Y ) );
				calculatedTopRight = calculatedTopRight.Maximize( currUnit.ProjectorImageInfo.TopRight );
				calculatedBottomRight = new Point2d(
					Math.Max( calculatedBottomRight.X, currUnit.ProjectorImageInfo.BottomRight.X ),
					Math.Min( calculatedBottomRight.Y, currUnit.ProjectorImageInfo.BottomRight.Y )
				);
				calculatedTopRight = calculatedTopRight.Maximize( currUnit.ProjectorImageInfo.TopRight );

				// Places this image so its bottom sits ySpacing pixels above the combined
				// rectangle's bottom. For example, with Bottom 1080, ySpacing 10 and Height 1200,
				// yLoc is -130.
				int yLoc = calculatedResolutionRect.Bottom - ySpacing - currUnit.ProjectorImageInfo.ImageDisplayRectangle.Height;

				// If the image would start above the top, shift all previous images down
				if( yLoc < 0 )
				{
					for( int j = 0; j < i; j++ )
					{
						sortedProjectors[j].ProjectorImageInfo.TransformedDisplayRectangle = new Rectangle(
							sortedProjectors[j].ProjectorImageInfo.TransformedDisplayRectangle.X,
							sortedProjectors[j].ProjectorImageInfo.TransformedDisplayRectangle.Y + Math.Abs( yLoc ),
							sortedProjectors[j].ProjectorImageInfo.TransformedDisplayRectangle.Width,
							sortedProjectors[j].ProjectorImageInfo.TransformedDisplayRectangle.Height
						);
					}

					yLoc = 0;
				}

				// Update with the shifted rect
				currUnit.ProjectorImageInfo.TransformedDisplayRectangle = new Rectangle(
					calculatedResolutionRect.Right + xSpacing,
					yLoc,
					currUnit.ProjectorImageInfo.ImageDisplayRectangle.Width,
					currUnit.ProjectorImageInfo.ImageDisplayRectangle.Height
				);

				// Widen the combined rectangle
				calculatedResolutionRect.Width = ( int )( calculatedResolutionRect.Width +
				                                         ( xSpacing + currUnit.ProjectorImageInfo.ImageDisplayRectangle.Width ) );

				// Find the top-most and bottom-most edges of the placed images
				int minY = int.MaxValue;
				int maxY = int.MinValue;
				for( int j = 0; j <= i; j++ )
				{
					minY = Math.Min( minY, sortedProjectors[j].ProjectorImageInfo.TransformedDisplayRectangle.Y );
					maxY = Math.Max( maxY, sortedProjectors[j].ProjectorImageInfo.TransformedDisplayRectangle.Bottom );
				}

				calculatedResolutionRect.Y = minY;
				calculatedResolutionRect.Height = maxY - minY;
			}

			ProjectorImageInfo = new ProjectorImageInfo(
				calculatedTopLeft,
				calculatedTopRight,
				calculatedBottomLeft,
				calculatedBottomRight
			)
			{
				ImageDisplayRectangle = calculatedResolutionRect,
				XResolution = calculatedResolutionRect.Right,
				YResolution = calculatedResolutionRect.Bottom,
				MaxToolOffsetX = maxToolOffsetX
			};

			return true;
		}

		public bool UploadSingleImage( string imagePath, CancellationToken? cancellationToken = null )
		{
			throw new InvalidOperationException( "Upload Single Image is not supported on a multi device container." );
		}

		public bool UploadImage( string imagePath, int minRemainingXPx, int maxCompletedXPx,
			CancellationToken? cancellationToken = null )
		{
			if( _devices.Count == 1 ) // no need to stitch images, pass through
			{
				if( !( _devices[0] is IProjectorController projector ) )
				{
					return false;
				}

				// A single device goes straight to its own single-image upload, with no clipping
				// or range test.
				return projector.UploadSingleImage( imagePath, cancellationToken );
			}

			string tempFilesRoot = Path.GetDirectoryName( imagePath ); // upload to directory
			if( string.IsNullOrEmpty( tempFilesRoot ) )
			{
				return false;
			}

			// Attempt to adjust for a projector image relative to the camera's image because the projector's image may be
			// comprised of many rectangles (a composite image).
			int modifiedMaxCompletedPx = maxCompletedXPx, modifiedMinRemainingPx = minRemainingXPx;
			// The two bounds may arrive in either order. After the swap, the "completed" value is
			// the lower bound and the "remaining" value is the upper bound.
			if( modifiedMaxCompletedPx > modifiedMinRemainingPx ) // make sure numbers are always increasing.
			{
				int temp = modifiedMaxCompletedPx;
				modifiedMaxCompletedPx = modifiedMinRemainingPx;
				modifiedMinRemainingPx = temp;
			}

			bool archiveImageSplits = ProjectorDebugTools.CanArchiveImages( imagePath );
			string archivePath = null;
			string logFilePath = null;
			List<string> logMessages = new List<string>();
			if( archiveImageSplits )
			{
				logMessages.Add( $"Uploading image, min x = {modifiedMaxCompletedPx}px, max x = {modifiedMinRemainingPx}px" );

				try
				{
					archivePath = Path.Combine( tempFilesRoot, "ProjectorImageArchive", DateTime.Now.ToString( "MM-dd-THH mm_ss_f" ) );
					Directory.CreateDirectory( archivePath );

					logFilePath = Path.Combine( archivePath, "upload-log.txt" );
				}
				catch
				{
					archivePath = null;
					logFilePath = null;
				}
			}

			// Concurrent because the parallel upload removes entries from several threads.
			ConcurrentDictionary<IProjectorController, NumberedBitmap> imageSections = new ConcurrentDictionary<IProjectorController, NumberedBitmap>();

			// Load the file - 3 tries, 100ms timeout
			using( var fileStreamResult = FileUtilities.CallabexOpenStream( imagePath, FileMode.Open, FileAccess.Read, FileShare.None, 3, 100, true ) )
			{
				using( Bitmap mosaicImage = new Bitmap( fileStreamResult.Stream ) )
				{
					int splitIndex = 0;
					foreach( IProjectorController controller in _devices.OfType<IProjectorController>()
						.OrderBy( d => d.ProjectorImageInfo.TransformedDisplayRectangle.Left ) )
					{
						// Only upload images to devices that are in the specified bounds
						splitIndex++;

						// Overlap the section to avoid dead-zones between devices (was created with x overlap too, so should ensure complete coverage).
						int projectorRight = ( controller.ProjectorImageInfo.TransformedDisplayRectangle.Right + 200 );
						int projectorLeft = ( controller.ProjectorImageInfo.TransformedDisplayRectangle.Left - 200 );

						// Skip if moving out of range.  Start point is maxCompletedPx and moves up to minRemainingPx
						bool inSelectedRange = IsInRange( projectorLeft, projectorRight, modifiedMaxCompletedPx, modifiedMinRemainingPx );

						// if a previous position was rendered, also accept the range starting at that position
						if( !inSelectedRange && _hasSetPreviousMinX )
						{
							inSelectedRange = IsInRange( projectorLeft, projectorRight, _previousMinXToRender, modifiedMinRemainingPx );
						}

						if( !inSelectedRange )
						{
							logMessages.Add( $"Skipping upload for {controller.IpAddressStr} (min x = {projectorLeft}px, max x = {projectorRight}px), out of range" );
							continue;
						}

						logMessages.Add( $"Uploading to {controller.IpAddressStr} (min x = {projectorLeft}px, max x = {projectorRight}px)" );

						imageSections.TryAdd(
							controller,
							new NumberedBitmap
							{
								Bitmap = mosaicImage.Clone( controller.ProjectorImageInfo.TransformedDisplayRectangle, PixelFormat.Format32bppArgb ),
								Number = splitIndex
							}
						);
					}
				}
			}

			// Set the "Last" position so it's easier to find if it has changed.  This is a function of the Container rather than a function
			// of an individual device, so we shouldn't update if a single device changes.
			_previousMinXToRender = modifiedMaxCompletedPx;
			_hasSetPreviousMinX = true;

			// Upload in parallel
			bool allUploaded = true;
			Parallel.ForEach(
				_devices.OfType<IProjectorController>(),
				controller =>
				{
					string tempFileName = null;

					try
					{
						// Only devices that received an image section are uploaded to.
						if( !imageSections.TryRemove( controller, out NumberedBitmap numberedSection ) )
						{
							return;
						}

						// The split number gives the order, and the GUID keeps names unique when
						// serial numbers repeat or files from an earlier run remain.
						tempFileName = Path.Combine( tempFilesRoot, $"{numberedSection.Number}. {controller.SerialNumber} - {Guid.NewGuid()}.png" );

						var partialImage = numberedSection.Bitmap;

						// Scale up the smaller image section if necessary to match the projector resolution.
						if( controller.ProjectorImageInfo.ImageDisplayRectangle.Width < controller.ProjectorImageInfo.XResolution ||
						    controller.ProjectorImageInfo.ImageDisplayRectangle.Height < controller.ProjectorImageInfo.YResolution )
						{
							using( Bitmap scaledImage = new Bitmap( controller.ProjectorImageInfo.XResolution, controller.ProjectorImageInfo.YResolution ) )
							{
								using( Graphics g = Graphics.FromImage( scaledImage ) )
								{
									g.DrawImage( partialImage, controller.ProjectorImageInfo.ImageDisplayRectangle.X,
									             controller.ProjectorImageInfo.ImageDisplayRectangle.Y, partialImage.Width, partialImage.Height );
									scaledImage.Save( tempFileName, ImageFormat.Png );
								}
							}
						}
						else
						{
							partialImage.Save( tempFileName, ImageFormat.Png );
						}

						partialImage.Dispose();

						if( archiveImageSplits && !string.IsNullOrEmpty( archivePath ) )
						{
							FileUtilities.CopyFile( tempFileName, Path.Combine( archivePath, Path.GetFileName( tempFileName ) ), false );
						}

						if( !controller.UploadSingleImage( tempFileName, cancellationToken ) )
						{
							allUploaded = false;
						}
					}
					catch( Exception ex )
					{
						allUploaded = false;
						Logger.LogException( ex );
					}
					finally
					{
						// The temp file is removed whether the upload succeeded or threw.
						// Exceptions are only logged, so other projectors keep uploading.
						if( !string.IsNullOrEmpty( tempFileName ) )
						{
							FileUtilities.DeleteFile( tempFileName );
						}
					}
				}
			);

			if( archiveImageSplits && !string.IsNullOrEmpty( logFilePath ) )
			{
				Logger.LogMessages( "Upload Log", logMessages, logFilePath );
			}

			// Returns true once every upload has been attempted and none of them failed or threw.
			return allUploaded;
		}

		private class NumberedBitmap
		{
			public Bitmap Bitmap;
			public int Number;
		}

		/// <summary>
		/// Inclusive overlap test. It is true when any part of [projectorLeft, projectorRight]
		/// touches [minX, maxX], and touching at a single pixel counts.
		/// </summary>
		private static bool IsInRange( int projectorLeft, int projectorRight, int minX, int maxX )
		{
			if( projectorRight < minX || projectorLeft > maxX )
			{
				return false;
			}

			return true;
		}

		public void ResetPlottingPosition()
		{
			_previousMinXToRender = 0;
			_hasSetPreviousMinX = false;
		}

		public bool SupportsLighterAndDarkerCmds => _devices.OfType<IVisionSystemDevice>().All( d => d.SupportsLighterAndDarkerCmds );

		public bool NeedsPostPictureHealthQuery => _devices.OfType<IVisionSystemDevice>().Any( d => d.NeedsPostPictureHealthQuery );

		public bool GetCalibrationData( string folderName, Func<string, bool> createTransformFileFunc, CancellationToken? cancellationToken = null )
		{
			// Different devices must be downloaded to different files, and **indexes must be downloaded in the same order they were saved**.
			// Therefore, the first device (which should have an index=0) will define the filename used for all devices.
			string firstDeviceFilename = null;

			bool success = true;
			foreach( IVisionSystemDevice dev in _devices.OfType<IVisionSystemDevice>() )
			{
				string downloadName = VisionCalibrationManager.GetMultiDeviceCalibrationFileName( folderName, dev );
				// The index is queried only until a device with index 0 is found. That device's
				// file name is handed to createTransformFileFunc.
				if( string.IsNullOrEmpty( firstDeviceFilename ) )
				{
					int index = ( ( ICallabexUdpDevice )dev ).QueryIntFromDevice( "index", int.MinValue, cancellationToken );
					if( cancellationToken?.IsCancellationRequested ?? false )
					{
						return false;
					}
					if( index == int.MinValue )
					{
						return false; // could not read the index value.
					}

					if( index == 0 )
					{
						firstDeviceFilename = downloadName;
					}
				}

				success &= ( ( ICallabexUdpDevice )dev ).ReadFileFromDevice( downloadName, "calibration.yaml", cancellationToken );
			}

			// When no device reports index 0, downloads still happen but no transform file is
			// made.
			if( success && !string.IsNullOrEmpty( firstDeviceFilename ) )
			{
				success = createTransformFileFunc.Invoke( firstDeviceFilename );
			}

			return success;
		}

		/// <summary>
		/// Cannot be called for CallabexUdpDeviceContainer instance.
		/// </summary>
		/// <exception cref="NotSupportedException"> Always throws this. </exception>
		public bool SaveCalibrationData( string calibrationFileName, CancellationToken? cancellationToken = null )
		{
			// Each unit keeps its own calibration file, so a single file is refused.
			throw new NotSupportedException( "Saving a single calibration file to multiple devices is not allowed.  Each device should have its own file." );
		}

		public int CapturePicture( string imagePath, PictureType pictureType, string calibrationFolder,
			CancellationToken? cancellationToken, ImageCombiner imageCombiner, ImageCorrector imageCorrector = null )
		{
			string saveDir = Path.GetDirectoryName( imagePath );
			if( string.IsNullOrEmpty( saveDir ) )
			{
				// 101 is returned both for a bad path and for an unreadable index. 100 means
				// cancelled.
				return 101; // must be a valid file-path
			}

			// Slots are addressed by each device's "index" setting. That index must lie in 0 to
			// Count-1 or the assignment throws, and slots of non-camera devices stay null.
			string[] imagePaths = new string[_devices.Count];
			string[] calibrationFiles = new string[_devices.Count];
			int cameraCount = 0;

			// The vertical and camera-rotation set-points should be the same for all devices.
			bool? isVerticallyStacked = null;
			bool? isImageRotated = null;

			foreach( CallabexUdpDevice device in _devices )
			{
				if( !( device is IVisionSystemDevice controller ) )
				{
					continue;
				}

				cameraCount++;

				// When we adjust the final camera format, verify that the camera array indexes are correct or the capture may be skewed...
				int currentDeviceIndex = ( ( ICallabexUdpDevice )controller ).QueryIntFromDevice( "index", int.MinValue, cancellationToken );
				if( cancellationToken?.IsCancellationRequested ?? false )
				{
					return 100; // cancelled
				}
				if( currentDeviceIndex == int.MinValue )
				{
					return 101; // cannot read the index from the device...
				}

				if( !isVerticallyStacked.HasValue )
				{
					// Taken from the first camera only and assumed to match the rest.
					isVerticallyStacked = ( ( ICallabexUdpDevice )controller ).QueryBoolFromDevice( "is-stacked-vertically", false, cancellationToken );
				}

				if( !isImageRotated.HasValue )
				{
					// This is the container query, so every device is asked. If the devices
					// disagree, the value is false.
					isImageRotated = QueryBoolFromDevice( "is-camera-rotated", false, cancellationToken );
				}

				// Ensure there are unique file names because each image is saved and sent for processing individually.  The IP address
				// of the device is used to create unique filenames.
				string tempImageName = Path.Combine( saveDir, device.IpAddressStr + ".jpg" );
				imagePaths[currentDeviceIndex] = tempImageName;

				string calibrationName = VisionCalibrationManager.GetMultiDeviceCalibrationFileName( calibrationFolder, controller );
				calibrationFiles[currentDeviceIndex] = calibrationName;

				int queryResult = VisionSystemDevice.CapturePicture(
					VisionSystemDevice.BuildTakeAPictureUri( device, pictureType ),
					tempImageName,
					calibrationName,
					isImageRotated.Value,
					cancellationToken,
					imageCorrector
				);
				// Stops at the first failed capture. Earlier pictures are left on disk and are not
				// combined.
				if( queryResult != 0 )
				{
					return queryResult; // error taking a snapshot, exit without combining anything.
				}
			}

			return imageCombiner(
				cameraCount,
				imagePaths,
				calibrationFiles,
				imagePath,
				isVerticallyStacked ?? false
			);
		}

		public bool SendResetCameraSettingsRequest( bool savedSettings = true, CancellationToken? cancellationToken = null )
		{
			bool anySuccess = true;
			foreach( IVisionSystemDevice d in _devices.OfType<IVisionSystemDevice>() )
			{
				anySuccess &= d.SendResetCameraSettingsRequest( savedSettings, cancellationToken );
			}

			return anySuccess;
		}

		public int SendRescanLighterDarkerSupportRequest( CancellationToken? cancellationToken = null )
		{
			// If all devices agree, return their result; otherwise -1 if any is unresolved, else 0
			List<int> results = _devices.OfType<IVisionSystemDevice>()
				.Select( d => d.SendRescanLighterDarkerSupportRequest( cancellationToken ) ).Distinct().ToList();
			// With a single distinct result, that result is returned. A mix that includes -1 gives
			// -1, and any other mix gives 0.
			if( results.Count == 1 ) // all have same result
			{
				return results[0];
			}

			if( results.Contains( -1 ) )
			{
				return -1; // test not run
			}

			return 0; // at least one success
		}

		/// <summary>
		/// Returns a string representation of the device, including the serial number and IP address
		/// </summary>
		public override string ToString() => SerialNumber + "@" + IpAddressStr;

		private class DeviceComparer : IEqualityComparer<CallabexUdpDevice>
		{
			public static DeviceComparer Default => _default ?? ( _default = new DeviceComparer() );

			private static DeviceComparer _default;

			public bool Equals( CallabexUdpDevice x, CallabexUdpDevice y )
			{
				if( x == null || y == null )
				{
					return ( object )x == ( object )y;
				}

				// Devices match when the first entry of their discovery info carries equal data,
				// not when they are the same object. This lets a freshly created instance replace
				// the stored one.
				return x.CreateDiscoveryInfo()[0].DataEquals( y.CreateDiscoveryInfo()[0] );
			}

			public bool Equals( CallabexUdpDevice device, CallabexDiscoveryInfo info ) =>
				device.CreateDiscoveryInfo()[0].DataEquals( info );

			public int GetHashCode( CallabexUdpDevice obj ) => obj.GetHashCode();
		}
	}
}
