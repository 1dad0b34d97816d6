/*
 * Tracks devices per configuration file path, which is appDataDir combined with a file name. A
 * concurrent dictionary holds the device last discovered for each path, and a one-slot cache holds
 * the device last loaded from disk. The discovery methods search through CallabexDiscoveryHelpers
 * and wrap each result in a container when one can be built. They write the file only when
 * DevicesNeedsSaving reports a difference, and then record the device in the dictionary. The
 * capability queries check the dictionary first and fall back to the disk copy. Saving clears the
 * disk cache slot for the same path, so the next query rereads the file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using Quaneren.Core.IO;
using Quaneren.Core.Serialization;

namespace Quaneren.Core.CallabexDiscovery;

/// <summary>
/// Called by AMS applications to locate and manage information about an CALLABEX attached to AMS application.
/// </summary>
public static class CallabexDiscoveryManager
{
	public const string DefaultConfigFileName = "CallabexDevice.xml";

	/// <summary>
	/// Keyed by the full save path from GetDeviceSaveName, so the same file name in two folders
	/// gives two separate entries.
	/// </summary>
	private static readonly ConcurrentDictionary<string, ICallabexUdpDevice> DiscoveredDevices = new();

	/// <summary>
	/// Valid only for the path held in _lastCacheLocation; SaveDiscoveredDevice clears both fields
	/// when it rewrites that file.
	/// </summary>
	private static ICallabexUdpDevice _loadedUndiscoveredDeviceCache;
	private static string _lastCacheLocation;

	private static string GetDeviceSaveName(string appDataDir, string configFileName = null)
	{
		// A null or empty name falls back to DefaultConfigFileName inside appDataDir.
		if (String.IsNullOrEmpty(configFileName)) configFileName = DefaultConfigFileName;
		return Path.Combine(appDataDir, configFileName);
	}

	private static ICallabexUdpDevice TryGetDiscoveredDevice(string appDataDir, string configFileName)
	{
		string saveLocation = GetDeviceSaveName(appDataDir, configFileName);
		return DiscoveredDevices.TryGetValue(saveLocation, out ICallabexUdpDevice callabexUdpDevice) ? callabexUdpDevice : null;
	}

	public static bool HasDiscoveredDevice(string appDataDir, out ICallabexUdpDevice device, string configFileName = null)
	{
		device = TryGetDiscoveredDevice(appDataDir, configFileName);
		return device != null;
	}

	public static bool HasUndiscoveredDevice(string appDataDir, out ICallabexUdpDevice device, string configFileName = null)
	{
		string saveLocation = GetDeviceSaveName(appDataDir, configFileName);
		// A hit needs the same path and a non-null cached device. A null load result is therefore
		// never reused, and a missing file is looked up again on every call.
		if (!String.IsNullOrEmpty(_lastCacheLocation) && _lastCacheLocation.Equals(saveLocation) &&
		    _loadedUndiscoveredDeviceCache != null) {
			device = _loadedUndiscoveredDeviceCache;
			return true;
		}

		// Replaces the cache slot and its path even when the load returns null.
		_loadedUndiscoveredDeviceCache = LoadSavedDevice(appDataDir, configFileName);
		_lastCacheLocation = saveLocation;

		device = _loadedUndiscoveredDeviceCache;
		return _loadedUndiscoveredDeviceCache != null;
	}

	public static bool DeviceHasProjector(string appDataDir, string configFileName = null)
	{
		ICallabexUdpDevice device = TryGetDiscoveredDevice(appDataDir, configFileName);
		// A discovered device answers on its own; the disk copy is consulted only when nothing is
		// recorded for this path.
		if (device != null) return device.HasProjector();

		return
			HasUndiscoveredDevice(appDataDir, out ICallabexUdpDevice loadedDevice, configFileName) &&
			loadedDevice.HasProjector();
	}

	public static bool DeviceHasCamera(string appDataDir, string configFileName = null)
	{
		ICallabexUdpDevice device = TryGetDiscoveredDevice(appDataDir, configFileName);
		// The camera check is based on the CallabexVision flag in SearchType.
		if (device != null) return (device.SearchType & CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision) != 0;

		return
			HasUndiscoveredDevice(appDataDir, out ICallabexUdpDevice loadedDevice, configFileName) &&
			(loadedDevice.SearchType & CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexVision) != 0;
	}

	//----------------------------------------------------------------------------------------------

	public static T DiscoverSpecificDevice<T>
	(
		string ipAddress, CallabexDiscoveryConstants.DiscoveryDeviceType deviceType, CancellationToken? cancellationToken = null
	)
	where T : class, ICallabexUdpDevice
	{
		//Care should be taken if calling DiscoverSpecificDevice directly since the cached DiscoveredDevice will be ignored:
		if (IPAddress.TryParse(ipAddress, out IPAddress ipNetAddress)) {
			// This overload neither reads nor writes the dictionary or the disk file. If a
			// container is built but is not a T, the as cast yields null and the method does not
			// fall back to the bare device.
			CallabexUdpDevice callabexDevice = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexUdpDevice>(ipNetAddress, deviceType, cancellationToken);
			if (callabexDevice == null) return default;
			if (CallabexUdpDeviceContainer.TryCreateContainer(callabexDevice, out CallabexUdpDeviceContainer container, null)) return container as T;
			return callabexDevice as T;
		}

		return default;
	}

	public static T DiscoverSpecificDevice<T>(
		string ipAddress, CallabexDiscoveryConstants.DiscoveryDeviceType deviceType, string appDataDir, CancellationToken? cancellationToken = null, string configFileName = null
	)
	where T : class, ICallabexUdpDevice
	{
		// An address string that cannot be parsed returns null without any network search.
		if (IPAddress.TryParse(ipAddress, out IPAddress ipNetAddress)) {
			return DiscoverSpecificDevice<T>(ipNetAddress, deviceType, appDataDir, cancellationToken, configFileName);
		}

		return default;
	}

	/// <summary>
	/// Generic method for detecting a specific device already known to be valid on the network.
	/// Shared by discover of VisionBox, KVM, Pneumatic switch controller, Laser Printer, and other generic CALLABEX devices
	/// </summary>
	public static T DiscoverSpecificDevice<T>(
		IPAddress ipAddress,
		CallabexDiscoveryConstants.DiscoveryDeviceType deviceType,
		string appDataDir,
		CancellationToken? cancellationToken = null,
		string configFileName = null
	)
	where T : class, ICallabexUdpDevice
	{
		// Reuses the recorded device only when it has the requested address. Otherwise that device
		// is passed on as the original, so the new result is compared against it before saving.
		ICallabexUdpDevice callabexDevice = TryGetDiscoveredDevice(appDataDir, configFileName);
		if (callabexDevice != null && callabexDevice.HasIpAddress(ipAddress)) return callabexDevice as T;
		CallabexUdpDevice foundDevice = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexUdpDevice>(ipAddress, deviceType, cancellationToken);
		// When the search finds nothing, the helper returns null and the existing dictionary entry
		// stays in place.
		return SaveDiscoveredDeviceContainer<T>(foundDevice, callabexDevice, appDataDir, configFileName);
	}

	public static T DiscoverSavedDevice<T>(CallabexUdpDevice device, string appDataDir, string configFileName = null, CancellationToken? cancellationToken = null)
	where T : class, ICallabexUdpDevice
	{
		CallabexUdpDevice discoveredDevice = CallabexDiscoveryHelpers.FindCallabexDevice<CallabexUdpDevice>(device, cancellationToken);
		return SaveDiscoveredDeviceContainer<T>(discoveredDevice, device, appDataDir, configFileName);
	}

	private static T SaveDiscoveredDeviceContainer<T>
	(CallabexUdpDevice result, ICallabexUdpDevice originalDevice, string appDataDir, string configFileName)
	where T : class, ICallabexUdpDevice
	{
		// A null search result saves nothing and leaves the dictionary unchanged.
		if (result == null) return default;

		ICallabexUdpDevice callabexUdpDevice;
		if (CallabexUdpDeviceContainer.TryCreateContainer(result, out CallabexUdpDeviceContainer container, null)) {
			callabexUdpDevice = container;
		}
		else {
			callabexUdpDevice = result;
		}

		// The file is rewritten only when the record lists differ or the original is null, but the
		// dictionary always takes the new object, even when it is identical to the old one.
		if (CallabexDiscoveryInfo.DevicesNeedsSaving(originalDevice, callabexUdpDevice)) SaveDiscoveredDevice(callabexUdpDevice, appDataDir, configFileName);
		string saveLocation = GetDeviceSaveName(appDataDir, configFileName);
		DiscoveredDevices[saveLocation] = callabexUdpDevice;
		return callabexUdpDevice as T;
	}

	/// <summary>
	/// Removes only the in-memory entry; the file and the one-slot disk cache are left as they are.
	/// </summary>
	public static void ClearDiscoveredDeviceCache(string appDataDir, string configFileName = null)
	{
		string saveLocation = GetDeviceSaveName(appDataDir, configFileName);
		DiscoveredDevices.TryRemove(saveLocation, out _);
	}

	public static void SetAndSaveDiscoveredDevice(ICallabexUdpDevice discoveredDevice, string appDataDir, string configFileName = null)
	{
		string saveLocation = GetDeviceSaveName(appDataDir, configFileName);
		// Unlike SaveDiscoveredDeviceContainer, this writes the file whether or not anything has
		// changed.
		DiscoveredDevices[saveLocation] = discoveredDevice;
		SaveDiscoveredDevice(discoveredDevice, appDataDir, configFileName);
	}

	public static void SetDiscoveredDeviceCache(ICallabexUdpDevice discoveredDevice, string appDataDir, string configFileName = null)
	{
		string saveLocation = GetDeviceSaveName(appDataDir, configFileName);
		DiscoveredDevices[saveLocation] = discoveredDevice;
	}

	//----------------------------------------------------------------------------------------------

	public static CallabexDiscoveryInfo[] LoadSavedDeviceInfo(string appDataDir, string configFileName = null)
	{
		// Every failure returns null: a missing file, an error opening it, both parse attempts
		// failing, or an invalid record. Callers cannot tell a missing file from a corrupt one.
		try
		{
			string saveLocation = GetDeviceSaveName(appDataDir, configFileName);
			if (!File.Exists(saveLocation)) return null;

			using var result = FileUtilities.CallabexOpenStream(saveLocation, FileMode.Open, FileAccess.ReadWrite, FileShare.None, 3, 100, true);
			CallabexDiscoveryInfo[] devices;
			try {
				// The file may hold a single record or an array. A single record is tried first;
				// on SerializationException the stream is rewound to 0 and read as an array, which
				// is the form SaveDiscoveredDevice writes.
				CallabexDiscoveryInfo device = Quaneren.Core.Serialization.Operations.Read<CallabexDiscoveryInfo>(result.Stream);
				devices = new[] { device };
			}
			catch (SerializationException) {
				try {
					result.Stream.Position = 0;
					devices = Quaneren.Core.Serialization.Operations.Read<CallabexDiscoveryInfo[]>(result.Stream);
				}
				catch {
					return null;
				}
			}

			// An empty array is treated the same as having no saved device.
			if (devices.Length == 0) return null;

			//throw exceptions for invalid devices
			foreach (var info in devices) {
				// Each record needs an IP address, a subnet mask and a MAC; the gateway may be
				// absent. A single bad record throws, and the outer catch turns the whole load
				// into null.
				if (info.IpAddress == null || info.SubnetMask == null || info.MacAddress == null) {
					throw new Exception($"Invalid CallabexDevice read from disk ({info}).");
				}
			}

			return devices;
		}
		catch (Exception)
		{
			return null;
		}
	}

	public static ICallabexUdpDevice LoadSavedDevice(string appDataDir, string configFileName = null)
	{
		CallabexDiscoveryInfo[] results = LoadSavedDeviceInfo(appDataDir, configFileName);
		return CallabexUdpDeviceContainer.CreateUndiscoveredContainer(results);
	}

	public static void SaveDiscoveredDevice(ICallabexUdpDevice discoveredDevice, string appDataDir, string configFileName = null)
	{
		// A null device writes nothing and leaves any existing file in place.
		if (discoveredDevice == null) return;

		try
		{
			string saveLocation = GetDeviceSaveName(appDataDir, configFileName);
			// The old file is deleted before the new one is written. If a later step throws, the
			// exception is swallowed and the file stays deleted.
			FileUtilities.DeleteFile(saveLocation);

			// Drops the disk cache slot for this path so that the next HasUndiscoveredDevice call
			// rereads the new contents.
			if (!String.IsNullOrEmpty(_lastCacheLocation) && _lastCacheLocation.Equals(saveLocation)) {
				_lastCacheLocation = null;
				_loadedUndiscoveredDeviceCache = null;
			}

			if (!Directory.Exists(appDataDir)) CommonFolderAccess.CreateAppDataFolder(appDataDir, "");

			var infoList = discoveredDevice.CreateDiscoveryInfo();
			using var result = FileUtilities.CallabexOpenStream(saveLocation, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 3, 100, true);
			Quaneren.Core.Serialization.Operations.Write(infoList, result.Stream, new Dictionary<string, string>());
		}
		catch (Exception)
		{
		}
	}

	//----------------------------------------------------------------------------------------------

	/// <summary>
	/// Restart an CALLABEX device. This will halt the device, then search for it again on the network
	/// This takes between 30 and 45 seconds to complete.
	/// </summary>
	public static CallabexUdpDevice RestartDeviceAndWaitForReboot(CallabexUdpDevice callabexDevice, bool changedIp, CancellationToken? cancellationToken = null)
	{
		// Either capability is enough to attempt the restart; a device with neither throws before
		// anything is sent.
		if (!callabexDevice.SupportsChangeIP && !callabexDevice.SupportsQueryCmds) throw new NotSupportedException(Quaneren.Core.Properties.Resources.RestartNotSupportedError);

		//Some versions of CALLABEX software do not properly respond to this command. A command is still sent in case this device is capable.
		var writer = new CallabexDiscoveryWriter(0x00AE000Au, callabexDevice.MacAddress);
		// The command is broadcast, and no reply is awaited.
		CallabexDiscoveryHelpers.SendUdpBroadcastMessage(writer);

		CancellationToken token = cancellationToken ?? CancellationToken.None;

		// The long wait is the default. The matching signature always takes the short wait. Any
		// other device takes the short wait only when its IP is unchanged and HasShortReboot
		// reports support, so a changed IP always keeps the long wait.
		CallabexDiscoveryHelpers.RestartWaitType waitType = CallabexDiscoveryHelpers.RestartWaitType.LongRestartWait;
		// This signature is the same one CreateDevice maps to CallabexMotionController and always uses
		// the short wait.
		if (callabexDevice.Signature == 0x436C7243u) {
			waitType = CallabexDiscoveryHelpers.RestartWaitType.ShortRestartWait;
		}
		else {
			if (!changedIp) {
				//Firmware FS 8.0 introduced the ability to restart the Vision even while busy
				waitType = callabexDevice.HasShortReboot(cancellationToken) ? CallabexDiscoveryHelpers.RestartWaitType.ShortRestartWait : CallabexDiscoveryHelpers.RestartWaitType.LongRestartWait;
			}
		}

		// The device is searched for again by MAC rather than by IP, because the IP may have
		// changed.
		return CallabexDiscoveryHelpers.FindCallabexDevice<CallabexUdpDevice>(callabexDevice.MacAddress, waitType, token);
	}

	public static CallabexUdpDevice CreateDevice(CallabexDiscoveryInfo discoveryInfo, CallabexDiscoveryReader discoveryStream)
	{
		// Secured means a reader was supplied. The table controller receives the reader itself
		// instead of the flag.
		bool securedDiscovery = (discoveryStream != null);

		// An unrecognised signature falls through to UnknownCallabexDevice, and two signatures map
		// to SmrtScreenDevice.
		switch (discoveryInfo.DevSig) {
			case 0x56697332u:
				return new VisionSystemDevice(discoveryInfo, securedDiscovery);

			case 0x50726F6Au:
				return new ProjectorController(discoveryInfo, securedDiscovery);

			case 0x56735072u:
				return new VisionProjectorController(discoveryInfo, securedDiscovery);

			case 0x52505353u:
			case 0x536D7274u:
				return new SmrtScreenDevice(discoveryInfo, securedDiscovery);

			case 0x43746C72u:
				return new CallabexTableController(discoveryInfo, discoveryStream);

			case 0x436C7243u:
				return new CallabexMotionController(discoveryInfo, securedDiscovery);

			default:
				return new UnknownCallabexDevice(discoveryInfo, securedDiscovery);
		}
	}
}
