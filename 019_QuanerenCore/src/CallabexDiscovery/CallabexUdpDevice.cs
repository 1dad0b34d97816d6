/*
 * Represents one device found by a UDP discovery protocol and wraps the operations the tool can
 * run against it: reading capability flags, changing network settings, storing and reading
 * key/value strings, moving files, and querying health, version and burn-in state. The constructor
 * copies identity and network fields from a CallabexDiscoveryInfo. The flag properties derived
 * from SupportedFeatureBits then decide which route each method takes: a UDP request and reply
 * through CallabexDiscoveryHelpers, HTTP through WebClient, or an immediate default. Typed save
 * and query helpers turn values into invariant-culture strings and all pass through
 * SaveStringToDevice and QueryStringFromDevice. Each instance fills some results lazily and keeps
 * them: IP visibility, the sorted supported-command list, the version string, and the last health
 * status, which is kept under a lock.
 */
using Quaneren.Core.Geometry;
using Quaneren.Core.IO;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using static Quaneren.Core.CallabexDiscovery.CallabexDiscoveryConstants;

namespace Quaneren.Core.CallabexDiscovery
{
    /// <summary>
    /// Equality and hashing use the MAC address when both devices have one, and otherwise fall back
    /// to IP address plus serial number. Subclasses supply SearchType and Signature and may
    /// override most operations.
    /// </summary>
    public abstract class CallabexUdpDevice : ICallabexUdpDevice
    {
        /// <summary>
        /// Null means visibility has not been worked out yet. Only IsIpAddressVisible sets it and
        /// nothing in this class clears it, so a later change to IpAddress or SubnetMask does not
        /// update it.
        /// </summary>
        private bool? _IsIpVisible;
        /// <summary>
        /// Null until the first IsCommandSupported call. After that it holds the command list
        /// sorted ascending, so Array.BinarySearch can be used on it.
        /// </summary>
        private uint[] _supportedCmds;
        public const int CallabexHeathQueryWaitTime = 8500;
        public const string BrickingIpAddress = "169.254.";
        /// <summary>
        /// 0xFFFFFFFF is the value that BuildHealthStatusLookup and BuildHealthStatusError treat as
        /// a failed query, so the cache reads as failed until QueryDeviceHealthStatus finishes a
        /// full run.
        /// </summary>
        private uint _cachedHealthStatus = 0xFFFFFFFF;
        /// <summary>
        /// Guards only _cachedHealthStatus, so health polling on one thread and reads on another
        /// see whole values.
        /// </summary>
        private readonly object _cacheLock = new object();
        /// <summary>
        /// Empty means the version has not been queried yet. QueryVersionString fills it on the
        /// first call.
        /// </summary>
        private string _version = String.Empty;

        /// <summary>
        /// Copies the discovery fields as they are; the discovery record's ComputerName becomes
        /// SerialNumber. No field is validated, so null MAC, IP or mask values carry through to the
        /// properties that depend on them.
        /// </summary>
        protected CallabexUdpDevice(CallabexDiscoveryInfo discoveryInfo, bool deviceHasBeenFound)
        {
            SerialNumber = discoveryInfo.ComputerName;
            MacAddress = discoveryInfo.MacAddress;
            IpAddress = discoveryInfo.IpAddress;
            SubnetMask = discoveryInfo.SubnetMask;
            GatewayAddress = discoveryInfo.GatewayIp;
            SupportedFeatureBits = discoveryInfo.SupportedBits;
            DeviceHasBeenFound = deviceHasBeenFound;
        }
        public string SerialNumber { get; protected set; }
        /// <summary>
        /// A null MAC marks a device that does not use the discovery protocol (see
        /// SupportsCallabexDiscoveryProtocol). It also switches Equals and GetHashCode to their
        /// IP-and-serial fallback.
        /// </summary>
        public byte[] MacAddress { get; protected set; }
        public IPAddress IpAddress { get; protected set; }
        public IPAddress SubnetMask { get; protected set; }
        public IPAddress GatewayAddress { get; protected set; }
        /// <summary>
        /// Bit field read by the Supports* properties. The low bits are capability flags, and bit
        /// 30 reports the current addressing mode through UsingDHCP.
        /// </summary>
        public uint SupportedFeatureBits { get; protected set; }
        /// <summary>
        /// Static and writable, so assigning it changes DeviceCategoryName for every instance that
        /// does not override that property.
        /// </summary>
        public static string GenericDeviceTypeString = Resources.GenericDeviceTypeName;
        public virtual string DeviceCategoryName => GenericDeviceTypeString;
        public string PresentationUrl => SupportsWebServer ? BuildWebSiteUrl() : ""; //Paths are not supported at this time
        public bool SupportsCallabexDiscoveryProtocol => MacAddress != null;
        /// <summary>
        /// Each Supports* property tests a single bit. For example, SupportedFeatureBits 0x25 makes
        /// SupportsChangeIP, SupportsWebServer and SupportsQueryCmds true and all the others false.
        /// </summary>
        public bool SupportsWebServer => (SupportedFeatureBits & 0x04) != 0;
        public bool SupportsDHCP => (SupportedFeatureBits & 0x02) != 0;
        public bool SupportsUPNP => (SupportedFeatureBits & 0x08) != 0;
        public bool SupportsChangeIP => (SupportedFeatureBits & 0x01) != 0;
        public bool SupportsRemoteBurnIn => (SupportedFeatureBits & 0x10) != 0;
        public bool SupportsQueryCmds => (SupportedFeatureBits & 0x20) != 0;
        public bool SupportsLighterAndDarkerCmds => (SupportedFeatureBits & 0x80) != 0;
        public bool SupportsDataPartition => (SupportedFeatureBits & 0x100) != 0;
        public bool SupportsIsDevelopment => (SupportedFeatureBits & 0x200) != 0;
        public bool SupportsImageOverrides => (SupportedFeatureBits & 0x40) != 0;
        /// <summary>
        /// Bit 30 (0x40000000) describes the device's current setting rather than a capability.
        /// </summary>
        public bool UsingDHCP => (SupportedFeatureBits & 0x40000000) != 0;
        public string IpAddressStr => IpAddress != null ? IpAddress.ToString() : "";
        public string SubnetMaskStr => SubnetMask != null ? SubnetMask.ToString() : "";
        /// <summary>
        /// A gateway whose integer form from GetIntIpAddress is 0 is shown as an empty string, the
        /// same as a null gateway.
        /// </summary>
        public string GatewayStr => GatewayAddress != null && NetworkUtilities.GetIntIpAddress(GatewayAddress) != 0 ? GatewayAddress.ToString() : "";
        public bool DeviceHasBeenFound { get; }
        /// <summary>
        /// Compares dotted text exactly. When IpAddress is null, IpAddressStr is empty, so only an
        /// empty argument matches.
        /// </summary>
        public bool HasIpAddress(string ipAddress) => IpAddressStr.Equals(ipAddress, StringComparison.Ordinal);
        /// <summary>
        /// True only when SearchType shares a bit with devType and SearchType is not the
        /// all-devices value itself. A device whose SearchType is CallabexAllDevices therefore
        /// matches no type at all.
        /// </summary>
        public virtual bool IsDeviceType(DiscoveryDeviceType devType) => (SearchType & devType) != 0 && (SearchType != DiscoveryDeviceType.CallabexAllDevices);
        public abstract DiscoveryDeviceType SearchType { get; }
        public abstract uint Signature { get; }
        /// <summary>
        /// Unlike the string overload, this calls Equals on IpAddress directly, so it requires
        /// IpAddress to be non-null.
        /// </summary>
        public bool HasIpAddress(IPAddress address) => IpAddress.Equals(address);
        public bool HasProjector() => IsDeviceType(DiscoveryDeviceType.CallabexProjector);
        /// <summary>
        /// Returns a one-element list describing this device, with the found flag set to true.
        /// </summary>
        public IReadOnlyList<CallabexDiscoveryInfo> CreateDiscoveryInfo() => new[] { new CallabexDiscoveryInfo(this, true) };
        public bool IsGatewayAddressTheDefault => NetworkUtilities.IsGatewayAddressTheDefault(IpAddress, SubnetMask, GatewayAddress);

        /// <summary>
        /// Works out visibility once and then returns the cached answer. A missing IP is never
        /// visible. Protocol devices are judged against their reported subnet mask, and other
        /// devices use the one-argument NetworkUtilities check.
        /// </summary>
        public bool IsIpAddressVisible()
        {
            if (_IsIpVisible.HasValue)
                return _IsIpVisible.Value;

            if (IpAddress == null)
            {
                _IsIpVisible = false;
            }
            else if (SupportsCallabexDiscoveryProtocol)
            {
                // A protocol device with no mask cannot be placed on a subnet, so it counts as not
                // visible.
                if (SubnetMask == null)
                {
                    _IsIpVisible = false;
                }
                else
                {
                    // Only the exact IpIsVisible status counts as visible; every other status from
                    // NetworkUtilities gives false.
                    _IsIpVisible = (NetworkUtilities.IsIpAddressVisible(IpAddress, SubnetMask) ==
                                                NetworkUtilities.IpVisibleStatus.IpIsVisible);
                }
            }
            else
            {
                _IsIpVisible = NetworkUtilities.IsIpAddressVisible(IpAddress);
            }

            return _IsIpVisible.Value;
        }

        /// <summary>
        /// Accessibility is the same test as visibility and shares its cached result.
        /// </summary>
        public bool IsIpAddressAccessible() => IsIpAddressVisible();

        public int GetMacHashCode()
        {
            // Builds a BigInteger from the MAC bytes (read as little-endian) and uses its hash. A
            // null MAC gives 0.
            return MacAddress == null ? 0 : new BigInteger(MacAddress).GetHashCode();
        }
        public override int GetHashCode()
        {
            // With a MAC, the hash depends only on the MAC, which matches Equals when both devices
            // have MACs. Without a MAC, both SerialNumber and IpAddress must be non-null or this
            // throws.
            return (MacAddress == null) ? (SerialNumber.GetHashCode() + IpAddress.GetHashCode()) : GetMacHashCode();
        }
        public override string ToString() => SerialNumber + '@' + IpAddress;
        public string GetHashString()
        {
            // Returns a key string: the formatted MAC when one is known, otherwise the serial@ip
            // text from ToString.
            return (MacAddress == null) ? ToString() : CallabexDiscoveryConstants.MacAddressToString(MacAddress);
        }
        public override bool Equals(object obj)
        {
            // The 'as' cast gives null for any other type, and the typed overload returns false
            // for null.
            return Equals(obj as CallabexUdpDevice);
        }

        public bool Equals(CallabexUdpDevice other)
        {
            if (other is null) return false;
            // If either side lacks a MAC, the devices match on equal IP and case-insensitive
            // serial. If both have MACs, only byte-for-byte MAC equality counts, even when the IPs
            // differ.
            return (MacAddress == null || other.MacAddress == null) ?
                IpAddress.Equals(other.IpAddress) && SerialNumber.Equals(other.SerialNumber, StringComparison.OrdinalIgnoreCase) :
                MacAddress.SequenceEqual(other.MacAddress);
        }
        public static bool operator ==(CallabexUdpDevice obj1, CallabexUdpDevice obj2)
        {
            // The reference check comes first, so two nulls compare equal and the null test below
            // only sees mixed cases.
            if (ReferenceEquals(obj1, obj2)) return true;
            if (obj1 is null || obj2 is null) return false;
            return obj1.Equals(obj2);
        }

        public static bool operator !=(CallabexUdpDevice ob1, CallabexUdpDevice obj2)
        {
            // Defined as the negation of ==, so both operators share the same null handling.
            return !(ob1 == obj2);
        }

        /// <summary>
        /// Throws when the web-server bit is clear. Otherwise it builds an http URI to the device
        /// IP with the scheme's default port, plus the path when one is given.
        /// </summary>
        public Uri BuildWebSiteUri(string path = null)
        {
            if (!SupportsWebServer)
                throw new Exception(Resources.WebServerAccessNotSupportedError);

            var webUriBuilder = new UriBuilder { Scheme = System.Uri.UriSchemeHttp, Host = IpAddress.ToString() };
            if (!String.IsNullOrEmpty(path))
                webUriBuilder.Path = path;
            return webUriBuilder.Uri;
        }
        public string BuildWebSiteUrl(string path = null) => BuildWebSiteUri(path).ToString();

        public Uri BuildFileUri(string filename)
        {
            if (SupportsDataPartition)
                filename = "data/" + filename;
            return BuildWebSiteUri(filename);

        }

        /// <summary>
        /// A broadcast addressed by MAC with no reply expected. It silently sends nothing when
        /// neither the change-IP bit nor the query-commands bit is set.
        /// </summary>
        public virtual void SendShutdownRequest()
        {
            if (SupportsChangeIP || SupportsQueryCmds)
                CallabexDiscoveryHelpers.SendUdpBroadcastMessage(new CallabexDiscoveryWriter(0xAE000B, MacAddress));
        }
        /// <summary>
        /// Query-capable devices must answer the broadcast within 3000 ms. Change-IP-only devices
        /// count as success when the send call returns non-zero. Devices with neither bit get false
        /// and no message is sent.
        /// </summary>
        public virtual bool SendShutdownRequestWithResponse(CancellationToken? cancellationToken = null)
        {
            var msg = new CallabexDiscoveryWriter(0xAE000B, MacAddress);
            return SupportsQueryCmds
                ? CallabexDiscoveryHelpers.SendUdpBroadcastMessageAndWaitForResponse(msg, cancellationToken, 3 * 1000) !=null
                : SupportsChangeIP && CallabexDiscoveryHelpers.SendUdpBroadcastMessage(msg) != 0;
        }
        /// <summary>
        /// Broadcasts the new settings addressed by MAC and reports only whether the send call
        /// returned non-zero. No reply is awaited, so true does not confirm that the device applied
        /// the change.
        /// </summary>
        public virtual bool ChangeIPv4Request(IPAddress newIpAddress, IPAddress subnetMask, IPAddress gateway = null)
        {
            if (!SupportsChangeIP)
                throw new NotSupportedException(Resources.ChangingIpNotSupportedError);

            var msg = new CallabexDiscoveryWriter(MacAddress);
            msg.WriteChangeIPv4Request(newIpAddress, subnetMask, gateway);
            return CallabexDiscoveryHelpers.SendUdpBroadcastMessage(msg) != 0;
        }

        /// <summary>
        /// Empty strings stay null, and unparsable text also ends up null because
        /// IPAddress.TryParse sets its out value to null on failure. Those nulls are handed to the
        /// virtual overload unchanged.
        /// </summary>
        public bool ChangeIPv4Request(string newIpAddress, string subnetMask, string gateway = null)
        {
            if (!SupportsChangeIP)
                throw new NotSupportedException(Resources.ChangingIpNotSupportedError);

            IPAddress newIP = null;
            IPAddress subnet = null;
            IPAddress gate = null;
            if (!String.IsNullOrEmpty(newIpAddress))
                IPAddress.TryParse(newIpAddress, out newIP);
            if (!String.IsNullOrEmpty(subnetMask))
                IPAddress.TryParse(subnetMask, out subnet);
            if (!String.IsNullOrEmpty(gateway))
                IPAddress.TryParse(gateway, out gate);
            return ChangeIPv4Request(newIP, subnet, gate);
        }

        /// <summary>
        /// Broadcasts a switch-to-DHCP request addressed by MAC. The result is true when the send
        /// call returns non-zero; no reply is awaited.
        /// </summary>
        public virtual bool UseDhcpRequest(IPAddress gateway = null)
        {
            if (!SupportsDHCP)
                throw new NotSupportedException(Resources.DhcpNotSupportedError);

            var callabexMsg = new CallabexDiscoveryWriter(MacAddress);
            callabexMsg.WriteUseDhcpRequest();
            return CallabexDiscoveryHelpers.SendUdpBroadcastMessage(callabexMsg) != 0;
        }

        /// <summary>
        /// This overload checks the change-IP bit, and the overload it calls then checks the DHCP
        /// bit, so both bits must be set to get past the two checks.
        /// </summary>
        public bool UseDhcpRequest(string gateway)
        {
            if (!SupportsChangeIP)
                throw new NotSupportedException(Resources.ChangingIpNotSupportedError);

            IPAddress gate = null;
            if (!String.IsNullOrEmpty(gateway))
                IPAddress.TryParse(gateway, out gate);

            return UseDhcpRequest(gate);
        }

        /// <summary>
        /// Waits up to 3000 ms for a reply to the broadcast. The status stays -1 when there is no
        /// reply, so only a reply whose first Int32 is 0 gives true.
        /// </summary>
        public virtual bool ChangeDeviceName(string newName, CancellationToken? cancellationToken = null)
        {
            if (!SupportsCallabexDiscoveryProtocol)
                throw new NotSupportedException(Resources.DeviceNameChangeNotSupportedError);

            var nameChangeStatus = -1;
            var callabexMsg = new CallabexDiscoveryWriter(MacAddress);
            callabexMsg.WriteChangeNameRequest(newName);
            var callabexResponse = CallabexDiscoveryHelpers.SendUdpBroadcastMessageAndWaitForResponse(callabexMsg, cancellationToken, 3 * 1000);
            if (callabexResponse != null)
                nameChangeStatus = callabexResponse.ReadInt32();

            return nameChangeStatus == 0;
        }

        /// <summary>
        /// Builds the command list used by IsCommandSupported. Non-protocol devices get an empty
        /// array. Query-capable devices are asked for their own list with 0xAE000E. If they are not
        /// asked, or do not answer within 3000 ms, a list is assembled from feature bits and device
        /// type instead.
        /// </summary>
        private uint[] LoadSupportedCmds(CancellationToken? cancellationToken)
        {
            if (!SupportsCallabexDiscoveryProtocol)
                return new uint[0];

            var cmds = new List<uint>();

            if (SupportsQueryCmds)
            {
                var msg = new CallabexDiscoveryWriter(0xAE000E, MacAddress);
                var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);

                if (callabexResponse != null)
                {
                    // The reply is a UInt32 count followed by that many UInt32 command ids. A
                    // count of 0 yields an empty list, and then no command tests as supported.
                    for (var cmdCount = callabexResponse.ReadUInt32(); cmdCount > 0; cmdCount--)
                        cmds.Add(callabexResponse.ReadUInt32());

                    return cmds.ToArray();
                }
            }

            // If we couldn't get the supported cmds list from the server then
            // create one based on the responses to our previous queries

            // Commands all server understand
            cmds.Add(0xAE0001);
            // The fallback list starts with the commands added unconditionally. Motion controllers
            // are left out of 0xAE0003.
            cmds.Add(0xAE0002);
            if (!IsDeviceType(DiscoveryDeviceType.CallabexMotionController))
            {
                cmds.Add(0xAE0003);
            }
            cmds.Add(0xAE0004);
            cmds.Add(0xAE0005);
            cmds.Add(0xAE0006);
            cmds.Add(0xAE0007);
            cmds.Add(0xAE0008);
            cmds.Add(0xAE0009);

            // Devices with UPnP or query support also get 0xAE000C, 0xAE000A and 0xAE000B; the
            // last one is the command the shutdown methods send.
            if (SupportsUPNP || SupportsQueryCmds)
            {
                cmds.Add(0xAE000C);
                cmds.Add(0xAE000A);
                cmds.Add(0xAE000B);
            }
            // 0xAE000D is the command AreBurnInTestRunning sends.
            if (SupportsRemoteBurnIn)
            {
                cmds.Add(0xAE000D);
            }


            // 0xAE000E is the list request above, 0xAE000F is what QueryCallabexDiscoverySetting
            // sends, and 0xAE0010 is what DeleteStringFromDevice(key) sends.
            if (SupportsQueryCmds)
            {
                cmds.Add(0xAE000E);
                cmds.Add(0xAE000F);
                cmds.Add(0xAE0010);
            }

            // Projector devices get six more commands in the 0xAE01xx range.
            if (IsDeviceType(DiscoveryDeviceType.CallabexProjector))
            {
                cmds.Add(0xAE0100);
                cmds.Add(0xAE0101);
                cmds.Add(0xAE0102);
                cmds.Add(0xAE0103);
                cmds.Add(0xAE0106);
                cmds.Add(0xAE0107);
            }

            return cmds.ToArray();
        }

        /// <summary>
        /// The first call loads and sorts the list, and later calls reuse it. A fallback list built
        /// after a timeout or cancellation is kept just the same. For example, with a loaded list
        /// of {0xAE0001, 0xAE0004}, asking for 0xAE0004 finds an index of 1 and returns true, while
        /// 0xAE001D gives a negative index and returns false.
        /// </summary>
        public virtual bool IsCommandSupported(uint callabexCommand, CancellationToken? cancellationToken = null)
        {
            if (_supportedCmds == null)
            {
                _supportedCmds = LoadSupportedCmds(cancellationToken);
                Array.Sort(_supportedCmds);
            }
            return Array.BinarySearch(_supportedCmds, callabexCommand) >= 0;
        }

        /// <summary>
        /// Mask of the health bits this device can report: bit 0 for protocol devices, bits 31 and
        /// 30 for web servers, and bit 30 for UPnP. For example, a protocol device with a web
        /// server gives 0xC0000001.
        /// </summary>
        public virtual uint ValidHealthStatusBits
        {
            get
            {
                uint mask = 0;
                if (SupportsCallabexDiscoveryProtocol)
                    mask |= 0x01;

                if (SupportsWebServer)
                    mask |= 1u << 31 | 1u << 30;
                if (SupportsUPNP)
                    mask |= 1u << 30;
                return mask;
            }
        }

        /// <summary>
        /// Walks all 32 bits from 1 up to 0x80000000; the loop ends when the shift overflows to 0.
        /// Set bits are added as unhealthy (true), clear bits inside ValidHealthStatusBits as
        /// healthy (false), and other bits are left out. For example, status 0x80000000 with mask
        /// 0xC0000001 yields bit 0 healthy, bit 30 healthy and bit 31 unhealthy.
        /// </summary>
        public Dictionary<string, bool> BuildHealthStatusLookup(uint healthStatus)
        {
            var dict = new Dictionary<string, bool>();
            // The all-ones value means the query itself failed, so the lookup gets a single error
            // entry instead of 32 bit entries.
            if (healthStatus == 0xffffffff)
            {
                dict.Add(Resources.ErrorQueryingHealthStatus, true);
                return dict;
            }
            var validStatusBits = ValidHealthStatusBits;
            for (uint i = 1; i != 0; i <<= 1)
            {
                if ((healthStatus & i) != 0)
                {
                    dict.Add(string.Format(Resources.UnhealthyStatusName, GetStatusName(i, this)), true);
                }
                else if ((validStatusBits & i) != 0)
                {
                    dict.Add(string.Format(Resources.HealthyStatusName, GetStatusName(i, this)), false);
                }
            }
            return dict;
        }
        /// <summary>
        /// Starts with the HealthStatusError text formatted with this device's serial@ip. It then
        /// adds either the query-error text, the healthy text when the status is 0, or one
        /// unhealthy line per set bit. Valid-but-clear bits are not listed here.
        /// </summary>
        public string BuildHealthStatusError(uint healthStatus)
        {
            var builder = new StringBuilder();
            builder.Append(string.Format(Resources.HealthStatusError, this));
            if (healthStatus == 0xFFFFFFFF)
            {
                AppendToMessage(builder, Resources.ErrorQueryingHealthStatus);
            }
            else if (healthStatus == 0)
            {
                AppendToMessage(builder, Resources.TheDeviceIsHealthy);
            }
            else
            {
                for (uint i = 1; i != 0; i <<= 1)
                {
                    if ((healthStatus & i) != 0)
                    {
                        AppendToMessage(builder, string.Format(Resources.UnhealthyStatusName, GetStatusName(i, this)));
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Reads and writes go through _cacheLock, so a status written by QueryDeviceHealthStatus
        /// on one thread is read whole on another.
        /// </summary>
        public uint CachedHealthStatus
        {
            get
            {
                lock (_cacheLock)
                    return _cachedHealthStatus;
            }
            set
            {
                lock (_cacheLock)
                    _cachedHealthStatus = value;
            }
        }

        /// <summary>
        /// Cancellation before or after the UDP query returns the all-ones value without touching
        /// the cache. Protocol devices are asked first. Web-server devices are then pinged over
        /// HTTP with a 5000 ms limit, and UPnP-only devices are checked for visibility. The
        /// combined bits are cached and returned only when the method runs to the end.
        /// </summary>
        public virtual uint QueryDeviceHealthStatus(CancellationToken? cancellationToken = null)
        {
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return 0xFFFFFFFF;
            uint healthStatus = 0;

            // For the CALLABEX and Generic devices communicate over callabex discovery protocol
            // to see if their MIS applications are ok
            if (SupportsCallabexDiscoveryProtocol)
            {
                // We ask callabex the health status, but assume the server doesn't support
                // the valid status bits cmd and fail them all if we don't get a response
                var msg = new CallabexDiscoveryWriter(0xAE0004, MacAddress);
                // The status is preset to every valid bit, so if there is no reply every bit the
                // device could report counts as failing. A reply replaces the preset entirely.
                healthStatus = ValidHealthStatusBits;
                // Health queries allow 10000 ms, longer than the 3000 ms most other requests use.
                var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 10 * 1000);
                if (callabexResponse != null)
                    healthStatus = callabexResponse.ReadUInt32();

                // A reply that arrives after cancellation is thrown away, and the caller sees the
                // failure value.
                if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                    return 0xFFFFFFFF;
            }

            if (SupportsWebServer)
            {
                // Callabex and CallabexDll servers communicate over HTTP as well so lets ping their server
                // to make sure its ok.  Having both tests helps in case of errors.
                // If the HTTP ping fails still test for "169.254." also.
                if (!NetworkUtilities.IsDomainAlive(BuildWebSiteUri(), 5000, cancellationToken))
                {
                    // Bit 31 marks a failed HTTP ping. Bit 30 is added only when the IP is also
                    // not visible, so a ping failure on a reachable subnet sets bit 31 alone.
                    healthStatus |= 1u << 31;
                    if (!IsIpAddressVisible())
                        healthStatus |= 1u << 30;
                }
            }
            else if (SupportsUPNP && !SupportsCallabexDiscoveryProtocol && !IsIpAddressVisible())
            {
                // A UPnP-only device has no protocol query and no web server, so visibility is the
                // only test; bit 30 marks that it failed.
                healthStatus |= 1u << 30;
            }
            // Written through the locked property so concurrent readers of CachedHealthStatus see
            // the new value whole.
            CachedHealthStatus = healthStatus;
            return healthStatus;
        }
        /// <summary>
        /// The outputs start as NaN and all-ones, and stay that way unless a reply arrives. The
        /// device must list 0xAE001D. The reply holds a float temperature followed by a UInt64
        /// free-memory value. Cancellation after the reply returns false even though the outputs
        /// are already filled.
        /// </summary>
        public virtual bool QuerySystemHealthStatus(out float systemTemp, out ulong systemFreeMem,
            CancellationToken? cancellationToken = null)
        {
            systemTemp = Single.NaN;
            systemFreeMem = 0xFFFFFFFFFFFFFFFF;
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return false;

            if (!IsCommandSupported(0xAE001D, cancellationToken))
            {
                return false;
            }
            var msg = new CallabexDiscoveryWriter(0xAE001D, MacAddress);
            var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
            if (callabexResponse == null)
                return false;

            systemTemp = callabexResponse.ReadFloat();
            systemFreeMem = callabexResponse.ReadUInt64();
            return cancellationToken == null || !cancellationToken.Value.IsCancellationRequested;
        }

        /// <summary>
        /// Requires the query-commands bit, unlike SaveStringToDevice, which requires only the
        /// discovery protocol. Only the key is sent, and a reply whose first Int32 is 0 means the
        /// key was deleted.
        /// </summary>
        public virtual bool DeleteStringFromDevice(uint commandId, string key, CancellationToken? cancellationToken = null)
        {
            if (!SupportsQueryCmds)
                return false;
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return false;

            var msg = new CallabexDiscoveryWriter(commandId, MacAddress);

            msg.WriteByteString(key);
            var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
            if (callabexResponse == null)
                return false;

            return callabexResponse.ReadInt32() == 0;
        }

        /// <summary>
        /// Persistent-store deletion uses 0xAE0010, matching SaveStringToDevice(key, value) with
        /// 0xAE0005 and QueryStringFromDevice(key) with 0xAE0006.
        /// </summary>
        public bool DeleteStringFromDevice(string key, CancellationToken? cancellationToken = null)
        {
            return DeleteStringFromDevice(0xAE0010, key, cancellationToken);
        }

        /// <summary>
        /// In-memory store deletion uses 0xAE0013, matching SaveMemoryStringToDevice (0xAE0011) and
        /// QueryMemoryStringFromDevice (0xAE0012).
        /// </summary>
        public bool DeleteMemoryStringFromDevice(string key, CancellationToken? cancellationToken = null)
        {
            return DeleteStringFromDevice(0xAE0013, key, cancellationToken);
        }

        /// <summary>
        /// Uses 0xAE001A, the deletion counterpart of SetStringOnDevice's 0xAE0019.
        /// </summary>
        public bool DeleteStringNoSaveCash(string key, CancellationToken? cancellationToken = null)
        {
            return DeleteStringFromDevice(0xAE001A, key, cancellationToken);
        }

        /// <summary>
        /// Gated on the device's command list rather than a feature bit. A reply whose Int32 status
        /// is 0 counts as success; no reply counts as failure.
        /// </summary>
        public bool SaveUserDataCache(CancellationToken? cancellationToken = null)
        {
            // This only applies to device that understand us
            if (!IsCommandSupported(0xAE001B, cancellationToken))
            {
                return false;
            }
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return false;

            var msg = new CallabexDiscoveryWriter(0xAE001B, MacAddress);
            var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);

            return callabexResponse != null && callabexResponse.ReadInt32() == 0;
        }

        /// <summary>
        /// Percent-escapes the value with Uri.EscapeDataString, so a null value throws. Commas are
        /// then put back, so "a,b c" is sent as "a,b%20c". The key is sent unescaped. A reply whose
        /// Int32 status is 0 means the value was stored.
        /// </summary>
        public virtual bool SaveStringToDevice(uint commandId, string key, string value, CancellationToken? cancellationToken = null)
        {
            if (!SupportsCallabexDiscoveryProtocol)
            {
                return false;
            }
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return false;

            var msg = new CallabexDiscoveryWriter(commandId, MacAddress);

            // SAVE THE DATA
            value = Uri.EscapeDataString(value);
            // Comma-separated values (points, rectangles, address lists) therefore reach the
            // device with literal commas. QueryStringFromDevice unescapes the rest.
            value = value.Replace("%2C", ",");

            msg.WriteByteString(key);
            msg.WriteByteString(value);

            var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
            if (callabexResponse == null)
                return false;

            return callabexResponse.ReadInt32() == 0;
        }
        /// <summary>
        /// The default store uses 0xAE0005, and every typed Save* helper below goes through this
        /// overload.
        /// </summary>
        public bool SaveStringToDevice(string key, string value, CancellationToken? cancellationToken = null)
        {
            return SaveStringToDevice(0xAE0005, key, value, cancellationToken);
        }

        /// <summary>
        /// 0xAE0011 targets the in-memory store that QueryMemoryStringFromDevice reads.
        /// </summary>
        public bool SaveMemoryStringToDevice(string key, string value, CancellationToken? cancellationToken = null)
        {
            return SaveStringToDevice(0xAE0011, key, value, cancellationToken);
        }

        /// <summary>
        /// Uses 0xAE0019, the same payload as the other save commands but a different command id.
        /// </summary>
        public bool SetStringOnDevice(string key, string value, CancellationToken? cancellationToken = null)
        {
            return SaveStringToDevice(0xAE0019, key, value, cancellationToken);
        }

        /// <summary>
        /// Returns defaultValue for non-protocol devices, cancellation, commands missing from the
        /// device's list, and missing replies. A caller therefore cannot tell an absent key from a
        /// device that did not answer.
        /// </summary>
        public virtual string QueryStringFromDevice(uint commandId, string key,
            string defaultValue = "", CancellationToken? cancellationToken = null)
        {
            if (!SupportsCallabexDiscoveryProtocol)
                return defaultValue;
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return defaultValue;
            // Support for getting some database settings was added only in server version 2.5.1
            // where we finally added a new cmd to ask what other cmds it supports.
            // To keep the tool from attempting to call cmds a device doesn't understand we
            // keep track of them in a list.
            if (!IsCommandSupported(commandId, cancellationToken))
                return defaultValue;

            var msg = new CallabexDiscoveryWriter(commandId, MacAddress);
            msg.WriteByteString(key);
            var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
            if (callabexResponse == null)
                return defaultValue;

            // Reverses the escaping done by SaveStringToDevice, so percent sequences stored on the
            // device come back as plain characters.
            return Uri.UnescapeDataString(callabexResponse.ReadByteString());
        }
        /// <summary>
        /// The default store uses 0xAE0006. Every typed Query* helper below reads through this
        /// overload with an empty default and applies its own default afterwards.
        /// </summary>
        public string QueryStringFromDevice(string key, string defaultValue = "", CancellationToken? cancellationToken = null)
        {
            return QueryStringFromDevice(0xAE0006, key, defaultValue, cancellationToken);
        }

        /// <summary>
        /// Reads the in-memory store written by SaveMemoryStringToDevice.
        /// </summary>
        public string QueryMemoryStringFromDevice(string key, string defaultValue = "", CancellationToken? cancellationToken = null)
        {
            return QueryStringFromDevice(0xAE0012, key, defaultValue, cancellationToken);
        }

        /// <summary>
        /// Stored as invariant decimal text, for example -42 becomes "-42".
        /// </summary>
        public bool SaveIntToDevice(string key, int value, CancellationToken? cancellationToken = null)
        {
            return SaveStringToDevice(key, value.ToString(CultureInfo.InvariantCulture), cancellationToken);
        }
        /// <summary>
        /// Accepts decimal text or text with a lowercase "0x" prefix parsed as hex. For example,
        /// "0x1F" gives 31 and "0xFFFFFFFF" gives -1 because Int32 hex parsing keeps the bit
        /// pattern. An uppercase "0X" prefix or any unparsable text gives defaultValue.
        /// </summary>
        public int QueryIntFromDevice(string key, int defaultValue = 0, CancellationToken? cancellationToken = null)
        {
            var intStr = QueryStringFromDevice(key, String.Empty, cancellationToken);
            if (String.IsNullOrEmpty(intStr))
                return defaultValue;

            var numberStyle = NumberStyles.Integer;
            if (intStr.StartsWith("0x", StringComparison.Ordinal))
            {
                intStr = intStr.Substring(2);
                numberStyle = NumberStyles.HexNumber;
            }

            return Int32.TryParse(intStr, numberStyle, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
        }

        public bool SaveUintToDevice(string key, uint value, CancellationToken? cancellationToken = null)
        {
            return SaveStringToDevice(key, value.ToString(CultureInfo.InvariantCulture), cancellationToken);
        }
        /// <summary>
        /// Same prefix rule as the int version, but parsed as UInt32. "0xFFFFFFFF" gives
        /// 4294967295, and "-1" fails to parse and gives defaultValue.
        /// </summary>
        public uint QueryUintFromDevice(string key, uint defaultValue = 0, CancellationToken? cancellationToken = null)
        {
            var intStr = QueryStringFromDevice(key, String.Empty, cancellationToken);
            if (String.IsNullOrEmpty(intStr))
                return defaultValue;

            var numberStyle = NumberStyles.Integer;
            if (intStr.StartsWith("0x", StringComparison.Ordinal))
            {
                intStr = intStr.Substring(2);
                numberStyle = NumberStyles.HexNumber;
            }

            return UInt32.TryParse(intStr, numberStyle, CultureInfo.InvariantCulture, out uint result) ? result : defaultValue;
        }
        /// <summary>
        /// Booleans are stored as "1" or "0" through the int path.
        /// </summary>
        public bool SaveBoolToDevice(string key, bool value, CancellationToken? cancellationToken = null)
        {
            return SaveIntToDevice(key, value ? 1 : 0, cancellationToken);
        }

        /// <summary>
        /// "1" and "0" must match exactly, while true/yes/on and false/no/off match in any case.
        /// Any other text, such as "2", gives defaultValue.
        /// </summary>
        public bool QueryBoolFromDevice(string key, bool defaultValue = false, CancellationToken? cancellationToken = null)
        {
            var intStr = QueryStringFromDevice(key, String.Empty, cancellationToken);
            if (String.IsNullOrEmpty(intStr))
                return defaultValue;

            if (intStr.Equals("1", StringComparison.Ordinal) ||
               intStr.Equals("true", StringComparison.OrdinalIgnoreCase) ||
               intStr.Equals("yes", StringComparison.OrdinalIgnoreCase) ||
               intStr.Equals("on", StringComparison.OrdinalIgnoreCase))
                return true;

            if (intStr.Equals("0", StringComparison.Ordinal) ||
               intStr.Equals("false", StringComparison.OrdinalIgnoreCase) ||
               intStr.Equals("no", StringComparison.OrdinalIgnoreCase) ||
               intStr.Equals("off", StringComparison.OrdinalIgnoreCase))
                return false;

            return defaultValue;
        }

        /// <summary>
        /// Invariant culture always writes a '.' decimal point, for example 1.5f becomes "1.5"
        /// whatever the local culture is.
        /// </summary>
        public bool SaveFloatToDevice(string key, float value, CancellationToken? cancellationToken = null)
        {
            return SaveStringToDevice(key, value.ToString(CultureInfo.InvariantCulture), cancellationToken);
        }

        /// <summary>
        /// The caller's format string controls precision, for example "F3" turns 1.5f into "1.500".
        /// </summary>
        public bool SaveFloatToDevice(string key, float value, string format, CancellationToken? cancellationToken = null)
        {
            return SaveStringToDevice(key, value.ToString(format, CultureInfo.InvariantCulture), cancellationToken);
        }

        /// <summary>
        /// NumberStyles.Float allows surrounding whitespace, a sign, a decimal point and an
        /// exponent, but not thousands separators. Text that does not parse gives defaultValue.
        /// </summary>
        public float QueryFloatFromDevice(string key, float defaultValue = 0.0f, CancellationToken? cancellationToken = null)
        {
            var floatStr = QueryStringFromDevice(key, String.Empty, cancellationToken);
            if (String.IsNullOrEmpty(floatStr))
                return defaultValue;

            return Single.TryParse(floatStr, NumberStyles.Float, CultureInfo.InvariantCulture, out float result) ? result : defaultValue;
        }

        /// <summary>
        /// Stored as "x,y". For example, (1.5, -2) with format "F2" becomes "1.50,-2.00", and the
        /// comma survives escaping in SaveStringToDevice.
        /// </summary>
        public bool SavePointToDevice(string key, Point2d value, string format, CancellationToken? cancellationToken = null)
        {
            var valueStr = value.X.ToString(format, CultureInfo.InvariantCulture) + "," + value.Y.ToString(format, CultureInfo.InvariantCulture);
            return SaveStringToDevice(key, valueStr, cancellationToken);
        }

        /// <summary>
        /// Needs exactly two comma-separated parts that both parse with invariant number
        /// formatting; anything else gives defaultValue.
        /// </summary>
        public Point2d QueryPointFromDevice(string key, Point2d defaultValue, CancellationToken? cancellationToken = null)
        {
            var pointStr = QueryStringFromDevice(key, String.Empty, cancellationToken);
            if (String.IsNullOrEmpty(pointStr))
                return defaultValue;

            var arr = pointStr.Split(',');
            if (arr.Length != 2)
                return defaultValue;

            if (arr[0].TryParse(NumberFormatInfo.InvariantInfo, out double x) && arr[1].TryParse(NumberFormatInfo.InvariantInfo, out double y))
                return new Point2d(x, y);

            return defaultValue;
        }

        /// <summary>
        /// Stored as "x,y,width,height", for example "10,20,640,480".
        /// </summary>
        public bool SaveRectangleToDevice(string key, Rectangle value, CancellationToken? cancellationToken = null)
        {
            var valueStr = String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", value.X, value.Y, value.Width, value.Height);
            return SaveStringToDevice(key, valueStr, cancellationToken);
        }

        /// <summary>
        /// Needs exactly four comma-separated parts that all parse as invariant integers; otherwise
        /// defaultValue is returned.
        /// </summary>
        public Rectangle QueryRectangleFromDevice(string key, Rectangle defaultValue, CancellationToken? cancellationToken = null)
        {
            var rectStr = QueryStringFromDevice(key, String.Empty, cancellationToken);
            if (String.IsNullOrEmpty(rectStr))
                return defaultValue;

            var arr = rectStr.Split(',');
            if (arr.Length != 4)
                return defaultValue;

            if (Int32.TryParse(arr[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int x) &&
                Int32.TryParse(arr[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int y) &&
                Int32.TryParse(arr[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int width) &&
                Int32.TryParse(arr[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out int height))
                return new Rectangle(x, y, width, height);

            return defaultValue;
        }

        /// <summary>
        /// Joins the addresses with commas. An empty sequence stores an empty string, which
        /// QueryIpAddressesFromDevice reads back as an empty list.
        /// </summary>
        public bool SaveAddressesToDevice(string key, IEnumerable<IPAddress> devices, CancellationToken? cancellationToken = null)
        {
            var str = String.Join(",", devices.Select(a => a.ToString()));
            return SaveStringToDevice(key, str, cancellationToken);
        }

        public IReadOnlyList<IPAddress> QueryIpAddressesFromDevice(string key, CancellationToken? cancellationToken = null)
        {
            var str = QueryStringFromDevice(key, String.Empty, cancellationToken);
            var list = new List<IPAddress>();
            if (String.IsNullOrEmpty(str))
                return list;

            var strings = str.Split(',');
            foreach (var s in strings.Where(s => IPAddress.TryParse(s, out var a)))
            {
                list.Add(IPAddress.Parse(s));
            }

            return list;
        }

        /// <summary>
        /// Stored as round-trippable invariant text, for example 0.1 becomes "0.1".
        /// </summary>
        public bool SaveDoubleToDevice(string key, double value, CancellationToken? cancellationToken = null)
        {
            return SaveStringToDevice(key, value.ToString(CultureInfo.InvariantCulture), cancellationToken);
        }

        /// <summary>
        /// The format string sets precision, for example "F1" turns 2.25 into "2.3" with standard
        /// .NET rounding.
        /// </summary>
        public bool SaveDoubleToDevice(string key, double value, string format, CancellationToken? cancellationToken = null)
        {
            return SaveStringToDevice(key, value.ToString(format, CultureInfo.InvariantCulture), cancellationToken);
        }

        /// <summary>
        /// Same parsing rules as QueryFloatFromDevice, but with double precision.
        /// </summary>
        public double QueryDoubleFromDevice(string key, double defaultValue = 0.0, CancellationToken? cancellationToken = null)
        {
            var floatStr = QueryStringFromDevice(key, String.Empty, cancellationToken);
            if (String.IsNullOrEmpty(floatStr))
                return defaultValue;

            return Double.TryParse(floatStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : defaultValue;
        }

        /// <summary>
        /// Gated only on the query-commands bit, not on the command list. The reply string is
        /// returned without unescaping, unlike QueryStringFromDevice.
        /// </summary>
        public virtual string QueryCallabexDiscoverySetting(string key, string defaultValue = "", CancellationToken? cancellationToken = null)
        {
            if (!SupportsQueryCmds)
                return defaultValue;
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return defaultValue;

            var msg = new CallabexDiscoveryWriter(0xAE000F, MacAddress);

            msg.WriteByteString(key);
            var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
            return callabexResponse == null ? defaultValue : callabexResponse.ReadByteString();
        }
        /// <summary>
        /// Asks the device for its "Version" setting. An empty answer, which a timeout also
        /// produces, falls back to a version inferred from feature bits: data partition gives
        /// "2.7.0", query commands "2.5.1", remote burn-in "2.5.0", discovery protocol "2.0.0", and
        /// anything else "1.0.0".
        /// </summary>
        public string _QueryVersionString(CancellationToken? cancellationToken = null)
        {
            if (SupportsQueryCmds)
            {
                var ver = QueryCallabexDiscoverySetting("Version", "", cancellationToken);
                if (!String.IsNullOrEmpty(ver))
                    return ver;
                if (SupportsDataPartition)
                    return "2.7.0";
                return "2.5.1";
            }
            if (SupportsRemoteBurnIn)
                return "2.5.0";
            if(SupportsCallabexDiscoveryProtocol)
                return "2.0.0";
            return "1.0.0";
        }
        /// <summary>
        /// _QueryVersionString returns non-empty text on every path, so the first result is cached
        /// for the life of the instance, including a version inferred after a timeout.
        /// </summary>
        public string QueryVersionString(CancellationToken? cancellationToken = null)
        {
            if (String.IsNullOrEmpty(_version))
                _version = _QueryVersionString(cancellationToken);
            return _version;
        }
        /// <summary>
        /// Plain text such as "2.7.6" parses directly. Text containing '(' or otherwise unparsable
        /// is trimmed and cut at the first character that is neither a digit nor '.'. For example,
        /// "2.7.6 (build 12)" and "2.7.6-beta" both give 2.7.6, while "v2.7" gives null.
        /// </summary>
        public Version QueryVersion(CancellationToken? cancellationToken = null)
        {
            var versionStr = QueryVersionString(cancellationToken);
            if (String.IsNullOrEmpty(versionStr))
                return null;

            if (versionStr.IndexOf('(') < 0 && Version.TryParse(versionStr, out Version ver))
                return ver;

            versionStr = versionStr.Trim();
            var endIndex = -1;
            // endIndex moves one past each digit or dot and stops at the first other character, so
            // it ends up as the length of the leading numeric run.
            for (var i = 0; i < versionStr.Length; i++)
            {
                endIndex = i + 1;
                var ch = versionStr[i];
                if (ch < '0' || ch > '9')
                    if (ch != '.')
                    {
                        endIndex = i;
                        break;
                    }
            }
            // endIndex stays -1 for an empty trimmed string and becomes 0 when the first character
            // is not a digit or dot; both cases return null.
            if (endIndex < 1)
                return null;
            versionStr = versionStr.Substring(0, endIndex);
            if (Version.TryParse(versionStr, out ver))
                return ver;

            return null;
        }
        /// <summary>
        /// Protocol devices answer through a size query, where UInt32.MaxValue means the file is
        /// absent. Web-server-only devices are checked by opening the file's URL, with directory
        /// parts stripped. Any exception there counts as absent. Devices with neither route throw
        /// an IOException.
        /// </summary>
        public virtual bool FileExistOnDevice(string fileName, CancellationToken? cancellationToken = null)
        {
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return false;
            if (SupportsCallabexDiscoveryProtocol)
                return QueryFileSizeOnDevice(fileName, cancellationToken) != UInt32.MaxValue;
            if (!SupportsWebServer)
                throw new IOException(Resources.FileExistenceQueryNotSupportedError);
            try
            {
                var name = Path.GetFileName(fileName);
                if (String.IsNullOrEmpty(name))
                    return false;

                var uri = BuildFileUri(name);
                using (var wc = new WebClient())
                {
                    WebClientSupport.SetBinaryFileType(wc);
                    // With the web server, the check counts as passing when the file's URL can be
                    // opened for reading; any exception means it does not exist.
                    using (wc.OpenRead(uri)) { }
                }
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Directory parts are stripped before the size query, so "logs/a.txt" is looked up as
        /// "a.txt". An empty name, such as one ending in '/', returns false without sending
        /// anything.
        /// </summary>
        public bool CallabexFileExistOnDevice(string fileName, CancellationToken? cancellationToken = null)
        {
            var name = Path.GetFileName(fileName);
            return !String.IsNullOrEmpty(name) && QueryFileSizeOnDevice(name, cancellationToken) != UInt32.MaxValue;
        }
        /// <summary>
        /// Only checks that the path has a file-name part; the full path, directories included, is
        /// what gets sent. "dir/" returns UInt32.MaxValue without sending a request.
        /// </summary>
        public uint QueryFileSizeOnDevice(string fileName, CancellationToken? cancellationToken = null)
        {
            return String.IsNullOrEmpty(Path.GetFileName(fileName)) ? UInt32.MaxValue : QueryCallabexFileSizeOnDevice(fileName, cancellationToken);
        }
        /// <summary>
        /// UInt32.MaxValue covers non-protocol devices, cancellation and a missing reply, in
        /// addition to whatever value the device itself returns.
        /// </summary>
        public virtual uint QueryCallabexFileSizeOnDevice(string fileName, CancellationToken? cancellationToken = null)
        {
            if (!SupportsCallabexDiscoveryProtocol)
                return UInt32.MaxValue;
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return UInt32.MaxValue;

            var msg = new CallabexDiscoveryWriter(MacAddress);
            msg.WriteQueryFileSizeRequest(fileName);
            var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);

            return callabexResponse == null ? UInt32.MaxValue : callabexResponse.ReadUInt32();
        }
        /// <summary>
        /// Only the file-name part is sent, so directories in fileName are ignored. An empty name
        /// returns false.
        /// </summary>
        public bool DeleteFileOnDevice(string fileName, bool bWait4Reply = true, CancellationToken? cancellationToken = null)
        {
            var name = Path.GetFileName(fileName);
            return !String.IsNullOrEmpty(name) && DeleteCallabexFileOnDevice(name, bWait4Reply, cancellationToken);
        }
        /// <summary>
        /// With bWait4Reply false the request is sent and true is returned unconditionally. With a
        /// wait, true means only that some reply arrived within 3000 ms; its contents are not read.
        /// </summary>
        public virtual bool DeleteCallabexFileOnDevice(string fileName, bool bWait4Reply = true, CancellationToken? cancellationToken = null)
        {
            if (!SupportsCallabexDiscoveryProtocol)
                return false;
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return false;

            var msg = new CallabexDiscoveryWriter(MacAddress);
            msg.WriteDeleteFileRequest(fileName);
            if (!bWait4Reply)
                CallabexDiscoveryHelpers.SendUdpMessage(IpAddress, msg);
            else if (CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000) == null)
                return false;

            return true;
        }
        /// <summary>
        /// Returns true when the device does not list 0xAE001F, since there is nothing to ask. It
        /// returns false only on cancellation or when a listed device does not reply.
        /// </summary>
        public bool FlushOsFileCacheToDisk(CancellationToken? cancellationToken = null)
        {
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return false;

            if (IsCommandSupported(0xAE001F, cancellationToken))
            {
                var msg = new CallabexDiscoveryWriter(0xAE001F, MacAddress);
                if (CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000) == null)
                    return false;
            }
            return true;
        }
        public bool SaveFileToDevice(string fileName, string deviceFileName, CancellationToken? cancellationToken = null)
        {
            // Defaults to allowing the web-server route; the overload below still takes UDP for
            // any protocol device.
            return SaveFileToDevice(fileName, deviceFileName, true, cancellationToken);
        }
        /// <summary>
        /// HTTP PUT is used only when the caller allows it, the web-server bit is set and the
        /// device lacks the discovery protocol; every protocol device uploads over UDP. A non-empty
        /// response body is an error and is thrown as an IOException, which the catch turns into
        /// false.
        /// </summary>
        public virtual bool SaveFileToDevice(string fileName, string deviceFileName, bool useWebServerIfAvail, CancellationToken? cancellationToken = null)
        {
            if (String.IsNullOrEmpty(deviceFileName))
                throw new ArgumentException("deviceFileName");

            if (useWebServerIfAvail && SupportsWebServer && !SupportsCallabexDiscoveryProtocol)
            {
                if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                    return false;
                try
                {
                    var uri = BuildFileUri(deviceFileName);
                    using (var wc = new WebClient())
                    {
                        WebClientSupport.SetBinaryFileType(wc);
                        var res = wc.UploadFile(uri, "PUT", fileName);
                        // The flush request goes out before the response body is checked, so it is
                        // sent even for an upload that then reports an error.
                        FlushOsFileCacheToDisk(cancellationToken);
                        // Strips anything between '<' and '>' lazily, across newlines too, leaving
                        // the text. For example, "<h1>Forbidden</h1>" becomes "Forbidden".
                        if (res.Length > 0)
                            throw new IOException(Regex.Replace(Encoding.UTF8.GetString(res, 0, res.Length), "<(.|\\n)*?>", String.Empty));
                    }
                    return true;
                }
                catch { return false; }
            }
            return UploadFileUsingCallabexProtocol(fileName, deviceFileName, cancellationToken);
        }

        /// <summary>
        /// Sends the file in chunks of up to 65507 bytes minus the request header. The device
        /// replies after each chunk with the offset it expects next, and the local stream follows
        /// that offset until a short read ends the file.
        /// </summary>
        public virtual bool UploadFileUsingCallabexProtocol(string fileName, string devFileName, CancellationToken? cancellationToken = null)
        {
            // when the server doesn't support http so we have to do it callabex discovery protocol style
            if (!SupportsCallabexDiscoveryProtocol)
                throw new IOException(Resources.SaveFileToDeviceNotSupportedError);
            if (String.IsNullOrEmpty(fileName) || String.IsNullOrEmpty(devFileName))
                throw new ArgumentException("Invalid Filename specified");
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return false;

            try
            {
                var doneWithFile = false;
                // Header and data must fit together in this buffer, so the data part of each chunk
                // is the buffer size minus the header size.
                var buffer = new byte[65507]; // this is the max UDP Packet size

                using (var fos = FileUtilities.CallabexOpenStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    // The header size depends on the device file name. For example, a 100-byte
                    // header leaves 65407 bytes of file data per chunk.
                    var maxReadSize = (int)CallabexDiscoveryWriter.CalcFileWriteHeaderSize(devFileName);
                    do
                    {
                        var startPos = fos.Stream.Position;
                        // Each read starts at the stream's current position, which a resync below
                        // may have moved back.
                        var length = fos.Stream.Read(buffer, 0, buffer.Length - maxReadSize);

                        // A short read marks the last chunk. A file whose length is an exact
                        // multiple of the chunk size ends with one extra zero-length read that
                        // sends nothing.
                        if (length < (buffer.Length - maxReadSize))
                            doneWithFile = true;

                        if (length > 0)
                        {
                            var msg = new CallabexDiscoveryWriter(MacAddress);
                            // startPos tells the device where in its copy this chunk belongs.
                            msg.WriteSaveFileRequest(devFileName, (uint)startPos, buffer, index: 0, count: length);
                            var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
                            if (callabexResponse == null)
                                return false;

                            // The reply is the offset the device expects next, and UInt32.MaxValue
                            // means the device rejected the write.
                            var nextPos = callabexResponse.ReadUInt32();
                            if (nextPos == uint.MaxValue)
                                return false;

                            // Normally the device expects exactly the local position after this
                            // read. If it expects something else, for example 0 after a lost
                            // packet, the stream seeks there and the done flag is cleared so the
                            // loop resends from that point.
                            if (nextPos != fos.Stream.Position)
                            {
                                // clear and reset when out of sync so we start writing where 
                                // we left off and not over what we just did
                                doneWithFile = false;
                                fos.Stream.Seek(nextPos, SeekOrigin.Begin);
                            }
                        }
                    } while (!doneWithFile);
                    // The flush result is not checked; true is returned once every chunk has been
                    // acknowledged.
                    FlushOsFileCacheToDisk(cancellationToken);
                    return true; // file has finished uploading
                }
            }
            catch
            {
                // Only exceptions reach this cleanup, such as a failure to open the local file.
                // The remote partial file is deleted without waiting for a reply. The early false
                // returns inside the loop leave on the device whatever it has already written.
                DeleteFileOnDevice(devFileName, false);
                return false;
            }
        }

        /// <summary>
        /// Tries a fast HTTP download first when the device has a web server and the name has no
        /// '/'. If that fails and the device also speaks the protocol, it falls back to requesting
        /// the file packet by packet over UDP. Every failure removes the partial local file.
        /// </summary>
        public virtual bool ReadCallabexFileFromDevice(string localFileName, string devFileName, CancellationToken? cancellationToken = null)
        {
            if (String.IsNullOrEmpty(devFileName))
                throw new ArgumentException("Invalid Filename specified");
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return false;
            // this method doesn't support subfolders at this time 

            // do the fast http download since the server is acting like a callabex device AND we don't have a subdirectory
            if (SupportsWebServer && devFileName.IndexOf('/') < 0)
            {
                try
                {
                    // With ignoreErrors false, a local file that cannot be removed throws and
                    // sends control to the cleanup below.
                    FileUtilities.DeleteFileAndWait(localFileName, ignoreErrors: false); // remove existing local file, if any
                    var uri = BuildFileUri(devFileName);
                    using (var wc = new WebClient())
                    {
                        wc.DownloadFile(uri, localFileName);
                    }
                    return true;
                }
                catch
                {
                    // After removing the partial download, protocol devices continue to the UDP
                    // path and web-only devices return false.
                    FileUtilities.DeleteFile(localFileName);
                    if (!SupportsCallabexDiscoveryProtocol)
                        return false;
                }
            }

            // do the slow multiple udp packet download 
            if (!SupportsCallabexDiscoveryProtocol)
                throw new IOException(Resources.ReadFileFromDeviceNotSupported);

            try
            {
                // The local file is removed first so the download starts at offset 0 and no old
                // bytes are left past the new end.
                FileUtilities.DeleteFileAndWait(localFileName, ignoreErrors: false); // remove existing local file, if any
                using (var fos = FileUtilities.CallabexOpenStream(localFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    bool fileDownloaded;
                    do
                    {
                        var startPos = fos.Stream.Position;
                        // Query a file from the device
                        var msg = new CallabexDiscoveryWriter(MacAddress);
                        // Asks for data starting at the current local length, so each request
                        // continues where the last accepted chunk ended.
                        msg.WriteQueryFileRequest(devFileName, (uint)startPos);
                        var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
                        if (callabexResponse == null)
                        {
                            throw new IOException(Resources.NoDeviceResponseError);
                        }

                        // The reply starts with flags. The high bit marks the last packet and the
                        // low 31 bits echo the offset. For example, 0x80010000 is a final packet
                        // starting at offset 65536, and UInt32.MaxValue means the file is missing.
                        var flags = callabexResponse.ReadUInt32();
                        if (flags == uint.MaxValue)
                        {
                            throw new IOException(Resources.FileNotFoundOnDeviceError);
                        }
                        fileDownloaded = (flags & 0x80000000U) != 0; //cached Field tells us if this was the last packet
                        // A reply for a different offset is discarded and the same position is
                        // requested again. A final packet with the wrong offset does not end the
                        // loop.
                        if ((flags & 0x7fffffff) != (uint)startPos)
                        {
                            // flush excess data and try again since the file transferred improperly
                            fileDownloaded = false;
                        }
                        else
                        {
                            // Everything left in the reply after the flags is file data for this
                            // offset.
                            var writeLength = (int)(callabexResponse.Length - callabexResponse.Position);
                            if (writeLength < 0)
                            {
                                throw new IOException(Resources.InvalidFileLengthReturnedError);
                            }
                            if (writeLength > 0)
                            {
                                var data = callabexResponse.ReadBytes(writeLength);
                                fos.Stream.Write(data, 0, writeLength);
                            }
                        }
                    } while (!fileDownloaded);
                    return true;
                }
            }
            catch
            {
                // Any failure, including no reply or a missing file, deletes the partial local
                // file and returns false.
                FileUtilities.DeleteFile(localFileName);
                return false;
            }
        }
        public bool ReadFileFromDevice(string fileName, string deviceFileName, CancellationToken? cancellationToken = null)
        {
            return ReadCallabexFileFromDevice(fileName, deviceFileName, cancellationToken);
        }

        /// <summary>
        /// Returns null when the device does not list the command or does not reply. The reply is a
        /// sequence of strings ended by an empty one, so an immediately empty first string gives an
        /// empty array.
        /// </summary>
        public virtual string[] QueryDeviceDirectoryList(uint callabexCommand, CancellationToken? cancellationToken)
        {
            if (!IsCommandSupported(callabexCommand, cancellationToken))
                return null;

            var msg = new CallabexDiscoveryWriter(callabexCommand, MacAddress);
            var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
            if (callabexResponse == null)
                return null;

            var fileList = new List<string>();
            var str = callabexResponse.ReadByteString();
            while (!String.IsNullOrEmpty(str))
            {
                fileList.Add(str);
                str = callabexResponse.ReadByteString();
            }

            return fileList.ToArray();
        }

        public virtual string[] QueryDeviceFileList(CancellationToken? cancellationToken = null)
        {
            // File listing uses 0xAE0014.
            return QueryDeviceDirectoryList(0xAE0014, cancellationToken);
        }

        public virtual string[] QueryDeviceLogList(CancellationToken? cancellationToken = null)
        {
            // Log listing uses 0xAE001E and the same reply layout as the file listing.
            return QueryDeviceDirectoryList(0xAE001E, cancellationToken);
        }

        /// <summary>
        /// Optionally deletes the files (not subfolders) in localDirectory first. Each device file
        /// is then saved under its own file name there. Names containing '/' are turned into
        /// storage-relative paths with GetDeviceFilePath. Cancellation returns false immediately.
        /// </summary>
        public bool ReadFilesFromDevice(string[] deviceFileNames, string localDirectory, bool clearDirFirst, bool stopDownloadIfError,
            CancellationToken? cancellationToken = null)
        {
            if (clearDirFirst)
            {
                var files = Directory.GetFiles(localDirectory);
                foreach (var file in files)
                    FileUtilities.DeleteFile(file);
            }

            var succeeded = true;

            foreach (var devFile in deviceFileNames)
            {
                var localFile = Path.Combine(localDirectory, Path.GetFileName(devFile));
                var devFilePath = devFile;
                // Plain names are sent as they are, and only paths with '/' need rebasing onto the
                // device's storage root.
                if (devFile.IndexOf('/') >= 0)
                    devFilePath = GetDeviceFilePath(devFile);

                if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                    return false;
                // In stop-on-error mode, files missing on the device are skipped quietly and do
                // not count as errors. Only a failed download stops the loop.
                if (stopDownloadIfError && !CallabexFileExistOnDevice(devFilePath, cancellationToken))
                    continue;
                if (!ReadCallabexFileFromDevice(localFile, devFilePath, cancellationToken))
                {
                    // Without stop-on-error, every file is attempted and one failure is enough to
                    // make the result false.
                    succeeded = false;
                    if (stopDownloadIfError)
                        break;
                }
            }

            return succeeded; // all good
        }

        /// <summary>
        /// Turns an absolute device path into one relative to the device's file-storage root by
        /// climbing one "../" per root segment. It returns null on cancellation and an empty string
        /// when no root is known and there is no web server. deviceFileName must be non-empty,
        /// because its first character is read.
        /// </summary>
        public string GetDeviceFilePath(string deviceFileName, CancellationToken? cancellationToken = null)
        {
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return null;
            // Root starts empty and stays empty unless the device lists 0xAE000F and returns a
            // non-empty "FileStoragePath" setting.
            var root = "";

            // we know a priori that these don't support the query storage command
            if (IsCommandSupported(0xAE000F, cancellationToken))
                root = QueryCallabexDiscoverySetting("FileStoragePath", "", cancellationToken);

            // Cancellation during the setting query also returns null, so callers can tell it
            // apart from the empty-string case.
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return null;
            if (String.IsNullOrEmpty(root))
            {
                if (!SupportsWebServer)
                    return String.Empty;

                // We faked an amxdiscovery which only responds over udp and not over tcp 
                // so lets just assume the old default www/
                root = "/var/www/vision/root"; // default under version 2.5.x
                // For example, a data-partition device gets the root "/var/www/vision/root/data".
                if (SupportsDataPartition)
                    root += "/data"; // default under version 2.7.x
            }
            // A trailing '/' makes sure the last segment is counted by the split below.
            if (root[root.Length - 1] != '/')
                root += '/';

            // For the root "/var/www/vision/root/data/" there are five non-empty segments, giving
            // "../../../../../". The input "/boot/dev_release" starts with '/', so the last '/' is
            // removed, and the result is "../../../../../boot/dev_release".
            var fileSb = new StringBuilder();
            foreach (var str in root.Split('/'))
            {
                if (!String.IsNullOrEmpty(str))
                    fileSb.Append("../");
            }
            // A root of just "/" has no segments, so the prefix becomes "/". For a name starting
            // with '/' that prefix is removed again, and the name is returned unchanged.
            if (fileSb.Length == 0)
                fileSb.Append('/');
            if (deviceFileName[0] == '/')
                fileSb.Remove(fileSb.Length - 1, 1);
            fileSb.Append(deviceFileName);
            return fileSb.ToString();
        }

        /// <summary>
        /// Returns true whenever the IsDevelopment bit is set. It returns false for versions 2.7.7
        /// and above. Otherwise it reports whether "/boot/dev_release" exists under the storage
        /// root. Null means the answer was cut short by cancellation.
        /// </summary>
        public bool? IsDevelopmentDevice(CancellationToken? cancellationToken = null)
        {
            if (SupportsIsDevelopment)
                return true; // has new cmd that explicitly states if its not a final release

            var ver = QueryVersion(cancellationToken);
            if (ver != null && ver >= new Version(2, 7, 7))
                return false; // assume versions higher than we test for are final

            // A null path means cancellation. An empty path means no storage root could be found,
            // which is treated as a release device.
            var filePath = GetDeviceFilePath("/boot/dev_release", cancellationToken);
            if (filePath == null)
                return null;
            if (String.IsNullOrEmpty(filePath))
                return false;
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return null;

            // A size of UInt32.MaxValue means the marker file is absent, so the device counts as a
            // release build.
            return QueryCallabexFileSizeOnDevice(filePath, cancellationToken) != UInt32.MaxValue;
        }
        /// <summary>
        /// Gated on the remote burn-in bit rather than the command list. A non-zero reply means
        /// tests are running. Null covers cancellation, no support and no reply.
        /// </summary>
        public bool? AreBurnInTestRunning(CancellationToken? cancellationToken = null)
        {
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return null;
            if (SupportsRemoteBurnIn)
            {
                var msg = new CallabexDiscoveryWriter(0xAE000D, MacAddress);
                var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
                if (callabexResponse != null)
                    return callabexResponse.ReadUInt32() != 0;
            }
            return null;
        }

        /// <summary>
        /// Returns the device's UInt32 reply as it is, or null when the command is not listed,
        /// there is no reply, or the call is cancelled.
        /// </summary>
        public uint? QuerySupportedBurnInTests(CancellationToken? cancellationToken = null)
        {
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return null;
            if (IsCommandSupported(0xAE0015, cancellationToken))
            {
                var msg = new CallabexDiscoveryWriter(0xAE0015, MacAddress);
                var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
                if (callabexResponse != null)
                    return callabexResponse.ReadUInt32();
            }
            return null;
        }

        /// <summary>
        /// The request carries the test id followed by the optional iperf3 server address. The
        /// device's UInt32 reply is returned as it is.
        /// </summary>
        public uint? StartBurnInTest(uint testId, IPAddress iperf3Server = null, CancellationToken? cancellationToken = null)
        {
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return null;
            if (IsCommandSupported(0xAE0016, cancellationToken))
            {
                var msg = new CallabexDiscoveryWriter(0xAE0016, MacAddress);
                msg.Write(testId);
                msg.WriteOptionalIpAddress(iperf3Server);
                var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 3 * 1000);
                if (callabexResponse != null)
                    return callabexResponse.ReadUInt32();
            }
            return null;
        }

        /// <summary>
        /// Unparsable address text returns null without contacting the device. Empty text sends the
        /// request with no server address.
        /// </summary>
        public uint? StartBurnInTest(uint testId, string iperf3ServerIpAddr, CancellationToken? cancellationToken = null)
        {
            IPAddress iperf3IpAddr = null;
            if (!String.IsNullOrEmpty(iperf3ServerIpAddr) && !IPAddress.TryParse(iperf3ServerIpAddr, out iperf3IpAddr))
                return null;
            return StartBurnInTest(testId, iperf3IpAddr, cancellationToken);
        }

        /// <summary>
        /// Allows 10000 ms for the reply; a status of 0 means the cancel succeeded.
        /// </summary>
        public bool? CancelBurnInTests(CancellationToken? cancellationToken = null)
        {
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return null;

            if (IsCommandSupported(0xAE0017, cancellationToken))
            {
                var msg = new CallabexDiscoveryWriter(0xAE0017, MacAddress);
                var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 10 * 1000);
                if (callabexResponse != null)
                    return callabexResponse.ReadUInt32() == 0;
            }
            return null;
        }

        /// <summary>
        /// Allows 6000 ms. The reply holds a UInt32 status, then a count, then that many strings. A
        /// non-zero status gives a one-entry list such as "Error: 5" instead of the strings.
        /// </summary>
        public List<String> QueryBurnInStatus(bool currentTest, CancellationToken? cancellationToken = null)
        {
            if (cancellationToken.HasValue && cancellationToken.Value.IsCancellationRequested)
                return null;
            if (IsCommandSupported(0xAE0018, cancellationToken))
            {
                var msg = new CallabexDiscoveryWriter(0xAE0018, MacAddress);
                msg.Write(currentTest ? 1U : 0U);
                var callabexResponse = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, msg, cancellationToken, 2 * 3 * 1000);
                if (callabexResponse != null)
                {
                    var queryList = new List<String>();
                    // Read the test status
                    var status = callabexResponse.ReadUInt32();
                    if (status != 0)
                    {
                        queryList.Add("Error: " + status);
                        return queryList;
                    }
                    // Read the count
                    for (var cnt = callabexResponse.ReadUInt32(); cnt > 0; --cnt)
                    {
                        // Read a string
                        var str = callabexResponse.ReadByteString();
                        queryList.Add(str);
                    }
                    return queryList;
                }
            }
            return null;
        }
        /// <summary>
        /// Two specific signatures are exempt. Every other device counts as affected when its
        /// version cannot be parsed or is exactly 2.7.6.
        /// </summary>
        public bool Has169_254BrickingBug(CancellationToken? cancellationToken = null)
        {
            if (Signature == 0x536D7274 ||
                Signature == 0x436C7243)
                return false;

            var devDllVersion = QueryVersion(cancellationToken);
            return devDllVersion == null || devDllVersion == new Version(2, 7, 6);
        }

        /// <summary>
        /// Checks run in this order: two signatures always give true, the IsDevelopment bit gives
        /// false, two further signatures give true, and otherwise version 2.7.0 or later gives
        /// true. An unparsable version gives false. For example, a data-partition device with no
        /// "Version" setting infers 2.7.0 and gets true.
        /// </summary>
        public bool HasShortReboot(CancellationToken? cancellationToken = null)
        {
            if (Signature == 0x536D7274 ||
                Signature == 0x436C7243)
                return true;

            //Devices use isDevelopment as a proxy for devBuild.
            if (SupportsIsDevelopment)
            {
                return false;
            }

            if (Signature == 0x52505353 ||
                Signature == 0x43746C72)
                return true;

            var devDllVersion = QueryVersion(cancellationToken);
            if (devDllVersion == null)
                return false;

            return devDllVersion >= new Version(2, 7, 0); //Assume >= 2.7.0 has all different firmware.
        }
    }
}
