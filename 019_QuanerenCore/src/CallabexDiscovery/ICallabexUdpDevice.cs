/*
 * Declares the contract for one device found through UDP discovery: read-only address, type and
 * capability flags, address checks, and typed key-value reads and writes against the device. Each
 * Query method takes a string key and, for most types, a default value. Each Save method returns a
 * bool, and the file methods move a local file name to or from a device file name. Every call that
 * may reach the device ends with an optional nullable CancellationToken that defaults to null.
 * Health status is a raw uint that is cached through a settable property and expanded by
 * BuildHealthStatusLookup.
 */
using System.Collections.Generic;
using System.Net;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.CallabexDiscovery
{
    public interface ICallabexUdpDevice
    {
        string IpAddressStr { get; }

        string SubnetMaskStr { get; }

        CallabexDiscoveryConstants.DiscoveryDeviceType SearchType { get; }

        bool SupportsCallabexDiscoveryProtocol { get; }

        bool SupportsChangeIP { get; }

        bool SupportsWebServer { get; }

        bool DeviceHasBeenFound { get; }

        string DeviceCategoryName { get; }

        bool IsIpAddressVisible();

        bool IsIpAddressAccessible();

        /// <summary>
        /// The two overloads let a caller test either a textual address or a parsed IPAddress
        /// without converting it first.
        /// </summary>
        bool HasIpAddress(string ipAddress);

        bool HasIpAddress(IPAddress address);

        bool IsDeviceType(CallabexDiscoveryConstants.DiscoveryDeviceType devType);

        bool HasProjector();

        IReadOnlyList<CallabexDiscoveryInfo> CreateDiscoveryInfo();

        /// <summary>
        /// Takes a raw status word, such as one from QueryDeviceHealthStatus or CachedHealthStatus,
        /// and returns a map from names to bools.
        /// </summary>
        Dictionary<string, bool> BuildHealthStatusLookup(uint healthStatus);

        string QueryCallabexDiscoverySetting(string key, string defaultValue = "", System.Threading.CancellationToken? cancellationToken = null);

        /// <summary>
        /// Unlike every other property here it is settable, so a caller can keep the last queried
        /// status without another round trip to the device.
        /// </summary>
        uint CachedHealthStatus { get; set; }
        uint QueryDeviceHealthStatus(System.Threading.CancellationToken? cancellationToken = null);

        double QueryDoubleFromDevice(string key, double defaultValue = 0, System.Threading.CancellationToken? cancellationToken = null);

        float QueryFloatFromDevice(string key, float defaultValue = 0, System.Threading.CancellationToken? cancellationToken = null);

        int QueryIntFromDevice(string key, int defaultValue = 0, System.Threading.CancellationToken? cancellationToken = null);

        bool QueryBoolFromDevice(string key, bool defaultValue = false, System.Threading.CancellationToken? cancellationToken = null);

        /// <summary>
        /// Unlike the other Query methods, defaultValue has no default here, so every caller must
        /// supply a fallback point.
        /// </summary>
        Point2d QueryPointFromDevice(string key, Point2d defaultValue, System.Threading.CancellationToken? cancellationToken = null);

        string QueryStringFromDevice(string key, string defaultValue = "", System.Threading.CancellationToken? cancellationToken = null);

        IReadOnlyList<IPAddress> QueryIpAddressesFromDevice(string key, System.Threading.CancellationToken? cancellationToken = null);

        bool ReadFileFromDevice(string fileName, string deviceFileName, System.Threading.CancellationToken? cancellationToken = null);

        bool SaveDoubleToDevice(string key, double value, System.Threading.CancellationToken? cancellationToken = null);

        bool SaveDoubleToDevice(string key, double value, string format, System.Threading.CancellationToken? cancellationToken = null);

        bool SaveFileToDevice(string fileName, string deviceFileName, System.Threading.CancellationToken? cancellationToken = null);

        bool SaveFileToDevice(string fileName, string deviceFileName, bool useWebServerIfAvail,
            System.Threading.CancellationToken? cancellationToken = null);

        bool SaveFloatToDevice(string key, float value, System.Threading.CancellationToken? cancellationToken = null);

        bool SaveFloatToDevice(string key, float value, string format, System.Threading.CancellationToken? cancellationToken = null);

        bool SaveIntToDevice(string key, int value, System.Threading.CancellationToken? cancellationToken = null);

        bool SaveBoolToDevice(string key, bool value, System.Threading.CancellationToken? cancellationToken = null);

        bool SavePointToDevice(string key, Point2d value, string format, System.Threading.CancellationToken? cancellationToken = null);

        bool SaveStringToDevice(string key, string value, System.Threading.CancellationToken? cancellationToken = null);

        bool SaveAddressesToDevice(string key, IEnumerable<IPAddress> devices, System.Threading.CancellationToken? cancellationToken = null);
    }

}
