/*
 * Talks to a motion controller over CALLABEX UDP and turns its motion-type bit masks into readable
 * names. Most network methods follow the same path. They check the optional cancellation token,
 * then ask IsCommandSupported about the command code. They build a request with
 * CallabexDiscoveryWriter, headed by that code and MacAddress, and send it to IpAddress with
 * SendUdpMessageAndWaitForResponse. Then they read fields from the returned reader in the order
 * the device writes them. Motion types, supported motion types and table type sit in lock-guarded
 * caches where 0xFFFFFFFF means not yet known; a successful query fills them and a set either
 * updates or clears them.
 */
using System;
using System.Text;
using System.Threading;

namespace Quaneren.Core.CallabexDiscovery
{
    /// <summary>
    /// Motion controller reached over the CALLABEX UDP protocol; it caches motion types, supported
    /// motion types and table type so repeated queries skip the network.
    /// </summary>
    public class CallabexMotionController : CallabexUdpDevice
    {
        /// <summary>
        /// Returned by DeviceCategoryName; because it is a public static field, assigning it
        /// changes the name reported by every instance.
        /// </summary>
        public static string DeviceTypeString = "Kinematix Motion Controller";

        /// <summary>
        /// Command codes written into each request header; IsCommandSupported is asked about the
        /// same code before any request goes out, and the extended version query is sent in place
        /// of the basic one when the device supports it.
        /// </summary>
        private const uint MotionTypesQueryCommand = 0x00AE0600;
        private const uint MotionTypesSetCommand = 0x00AE0601;
        private const uint SupportedMotionTypesCommand = 0x00AE0602;
        private const uint VersionAndSerialNumberInfoCommand = 0x00AE0603;
        private const uint VersionAndSerialNumberInfoExCommand = 0x00AE0604;
        private const uint DispenseDebugInfoQueryCommand = 0x00AE0605;
        private const uint DebugLevelQueryCommand = 0x00AE0606;
        private const uint DebugLevelControlCommand = 0x00AE0607;
        /// <summary>
        /// Timeout handed to every SendUdpMessageAndWaitForResponse call in this class.
        /// </summary>
        private const int ResponseTimeout = 3000;

        /// <summary>
        /// Health bits this controller reports in addition to the ones every CALLABEX UDP device
        /// reports.
        /// </summary>
        private const uint ExtraHealthBits = 0x003F0000;

        /// <summary>
        /// Masks that MotionTypeToString uses to group related bits: XAxesBits is bits 0-1 and
        /// YThetaAxesBits bits 2-3. AllPrimaryAxesBits is their union and LastPrimaryAxisBit its
        /// top bit, so the scan can jump past the whole group. Blower4Bit is likewise the top bit
        /// of BlowerDevicesBits.
        /// </summary>
        private const uint NoMotionTypesBits = 0x00000000;
        /// <summary>
        /// Fallback when the supported-types command is unavailable: it is the union of 0xF
        /// (primary axes), 0x100 (mark/pen), 0x600 (both steered devices) and 0xF0000 (all four
        /// blowers), so it formats as exactly those four names.
        /// </summary>
        private const uint KnownMotionTypesBits = 0x000F070F;
        private const uint XAxesBits = 0x00000003;
        private const uint YThetaAxesBits = 0x0000000C;
        private const uint AllPrimaryAxesBits = 0x0000000F;
        private const uint LastPrimaryAxisBit = 0x00000008;
        private const uint SteeredDevicesBits = 0x00000600;
        private const uint AirDrillBits = 0x00001800;
        private const uint BlowerDevicesBits = 0x000F0000;
        private const uint Blower4Bit = 0x00080000;

        /// <summary>
        /// 0xFFFFFFFF in either cache means unknown, so the next query goes to the device;
        /// MotionTypeToString shows the same value as N/A.
        /// </summary>
        private uint _cachedMotionTypes = 0xFFFFFFFF;
        private uint _cachedSupportedMotionTypes = 0xFFFFFFFF;
        /// <summary>
        /// Starts at the enum's default value and changes only on a successful query or set, or
        /// through the public setter.
        /// </summary>
        private CallabexDiscoveryConstants.TCallabexTableType _cachedTableType;
        /// <summary>
        /// Guards each cache read or write on its own; a query's check-then-fill sequence is not
        /// held under it, so two concurrent callers can both reach the device before either fills
        /// the cache.
        /// </summary>
        private readonly object _motionTypeLock = new object();

        public CallabexMotionController(CallabexDiscoveryInfo discoveryInfo, bool deviceHasBeenFound)
            : base(discoveryInfo, deviceHasBeenFound)
        {
            // The signature comes straight from the discovery reply rather than from a fixed
            // constant.
            Signature = discoveryInfo.DevSig;
        }

        public override uint Signature { get; }
        public override CallabexDiscoveryConstants.DiscoveryDeviceType SearchType
        { get { return CallabexDiscoveryConstants.DiscoveryDeviceType.CallabexMotionController; } }
        public override string DeviceCategoryName
        { get { return DeviceTypeString; } }
        public override uint ValidHealthStatusBits
        { get { return base.ValidHealthStatusBits | ExtraHealthBits; } }

        /// <summary>
        /// Each accessor takes _motionTypeLock around a single read or write. The setters are
        /// public, so a caller can clear a cache: assigning 0xFFFFFFFF forces the next query to ask
        /// the device.
        /// </summary>
        public CallabexDiscoveryConstants.TCallabexTableType CachedCallabexTableType { get { lock (_motionTypeLock) { return _cachedTableType; } } set { lock (_motionTypeLock) { _cachedTableType = value; } } }
        public uint CachedMotionTypes { get { lock (_motionTypeLock) { return _cachedMotionTypes; } } set { lock (_motionTypeLock) { _cachedMotionTypes = value; } } }
        public uint CachedSupportedMotionTypes { get { lock (_motionTypeLock) { return _cachedSupportedMotionTypes; } } set { lock (_motionTypeLock) { _cachedSupportedMotionTypes = value; } } }

        /// <summary>
        /// Scans bits from lowest to highest and groups related bits, so that each group is named
        /// once. Trace for 0x0000060F: bit 0 finds all four primary axes set, so tmpBit jumps to
        /// 0x8 and the name for 0xF is added. The remaining 0x600 is reached at bit 0x200 with both
        /// steered bits set, so the name for 0x600 is added. The mask then becomes 0 and the loop
        /// stops.
        /// </summary>
        public static string MotionTypeToString(uint motionBits)
        {
            // The cache sentinel is shown as N/A rather than formatted as 32 set bits.
            if (motionBits == 0xFFFFFFFF)
            {
                return "N/A";
            }
            else if (motionBits == 0)
            {
                // Zero needs its own name because the scan would add nothing and return an empty
                // string.
                return GetMotionTypeName(0);
            }

            StringBuilder result = new StringBuilder();
            //Foreach accumulate list of motion type names
            for (uint tmpBit = 1; tmpBit != 0; tmpBit <<= 1)
            {
                if ((motionBits & tmpBit) != 0)
                {
                    uint displayBits = tmpBit;
                    // Each branch sets displayBits to the group to name and moves tmpBit to that
                    // group's last bit, so the loop's own shift resumes after the group. With 0x5,
                    // bit 0 takes the X branch (tmpBit 2, name for 0x3). Bit 2 then takes the
                    // Y/Theta branch (name for 0xC). A pair is named whole even when only one of
                    // its bits is set.
                    if (((tmpBit & AllPrimaryAxesBits) != 0) && ((motionBits & AllPrimaryAxesBits) == AllPrimaryAxesBits))
                    {
                        tmpBit = LastPrimaryAxisBit;
                        displayBits = AllPrimaryAxesBits;
                    }
                    else if ((tmpBit & XAxesBits) != 0)
                    {
                        tmpBit <<= 1;
                        displayBits = XAxesBits;
                    }
                    else if ((tmpBit & YThetaAxesBits) != 0)
                    {
                        tmpBit <<= 1;
                        displayBits = YThetaAxesBits;
                    }
                    else if (((tmpBit & SteeredDevicesBits) != 0) && ((motionBits & SteeredDevicesBits) == SteeredDevicesBits))
                    {
                        tmpBit <<= 1;
                        displayBits = SteeredDevicesBits;
                    }
                    else if (((tmpBit & AirDrillBits) != 0) && ((motionBits & AirDrillBits) != 0))
                    {
                        tmpBit <<= 1;
                        displayBits = AirDrillBits;
                    }
                    else if (((tmpBit & BlowerDevicesBits) != 0) && ((motionBits & BlowerDevicesBits) != 0))
                    {
                        tmpBit = Blower4Bit;
                        displayBits = (motionBits & BlowerDevicesBits);
                    }
                    CallabexDiscoveryConstants.AppendToMessage(result, GetMotionTypeName(displayBits));

                    // Clearing the named bits keeps a grouped partner from being named again and
                    // lets the early exit fire once nothing is left.
                    motionBits &= ~displayBits;
                    if (motionBits == 0)
                    {
                        break;
                    }
                }
            }

            return result.ToString();
        }
        /// <summary>
        /// Single-line form of MotionTypeToString: newlines become commas and bullet characters are
        /// removed.
        /// </summary>
        public static string MotionTypeToText(uint motionBits)
        {
            return MotionTypeToString(motionBits).Replace('\n', ',').Replace("•", string.Empty);
        }
        /// <summary>
        /// Names a single bit or one of the group masks passed by MotionTypeToString; any other
        /// value is formatted in hex, so 0x20 gives Unknown Motion Type (0x0020).
        /// </summary>
        public static string GetMotionTypeName(uint motionBit)
        {
            switch (motionBit)
            {
                case 0x00000000:
                    return "No Motion Types Defined";
                case 0x00000001:
                case 0x00000002:
                case 0x00000003:
                    return "Xa & Xb Axes";
                case 0x00000004:
                case 0x00000008:
                case 0x0000000C:
                    return "Y & Theta Axes";
                case 0x0000000F:
                    return "Xa, Xb, Y & Theta Axes";
                case 0x00000010:
                    return "Conveyor Axis";
                case 0x00000200:
                    return "Steered Device 1";
                case 0x00000400:
                    return "Steered Device 2";
                case 0x00000600:
                    return "Steered Devices 1 & 2";
                case 0x00010000:
                    return "Blower Device 1";
                case 0x00020000:
                    return "Blower Device 2";
                case 0x00040000:
                    return "Blower Device 3";
                case 0x00080000:
                    return "Blower Device 4";
                case 0x00030000:
                    return "Blower Devices 1 & 2";
                case 0x00070000:
                    return "Blower Devices 1, 2 & 3";
                case 0x000F0000:
                    return "Blower Devices 1, 2, 3 & 4";
                case 0x00000100:
                    return "Mark / Pen Device";
                case 0x00000800:
                case 0x00001000:
                case 0x00001800:
                    return "Air Drill Device";
                case 0x00100000:
                    return "Dot Mark / Glyph / Inkjet Device";
                case 0x00200000:
                    return "Thermal Inkjet Printer / Hieroglyph Device";
                case 0x00400000:
                    return "Foot Pedal Device";
                case 0x00800000:
                    return "Material Gripper";
                case 0x01000000:
                    return "Sonic Cutting Head";
                case 0x02000000:
                    return "Table Pause Button";
                case 0x04000000:
                    return "Zoned Vacuum Support";
                default:
                    return string.Format("Unknown Motion Type (0x{0:X4})", motionBit);
            }
        }

        #region Callabex Query/Set Motion Types

        /// <summary>
        /// Returns the cached value when there is one. On cancel or no response it returns
        /// 0xFFFFFFFF and leaves the cache unchanged. callabexTableType is the cached value unless the
        /// device answers.
        /// </summary>
        public uint QueryMotionTypes(out CallabexDiscoveryConstants.TCallabexTableType callabexTableType, CancellationToken? cancellationToken = default)
        {
            // The out value is set first so that every early return still hands back the cached
            // table type.
            callabexTableType = CachedCallabexTableType;

            uint motionTypes = CachedMotionTypes;
            // A cached value, including 0 from an earlier device reply, ends the call without
            // touching the network.
            if (motionTypes != 0xFFFFFFFF)
            {
                return motionTypes;
            }

            if (cancellationToken.HasValue)
            {
                if (cancellationToken.Value.IsCancellationRequested)
                {
                    return 0xFFFFFFFF;
                }
            }

            // Query Motion Types
            if (!IsCommandSupported(MotionTypesQueryCommand, cancellationToken))
            {
                // The module doesn't support motion types.
                return NoMotionTypesBits;
            }

            // The unsupported path returns 0 without caching it, so each later call asks
            // IsCommandSupported again.
            CallabexDiscoveryWriter writer = new CallabexDiscoveryWriter(MacAddress);
            writer.WriteCallabexHeader(MotionTypesQueryCommand, MacAddress);

            // A null reader means no usable reply; the sentinel is returned and both caches stay
            // as they were.
            CallabexDiscoveryReader reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, ResponseTimeout);

            if (reader != null)
            {
                // The reply holds the motion-type mask followed by the table type, each a UInt32,
                // and they must be read in that order; the table value is cast to the enum without
                // a range check.
                motionTypes = reader.ReadUInt32();
                CachedMotionTypes = motionTypes;
                uint newTableType = reader.ReadUInt32();
                callabexTableType = (CallabexDiscoveryConstants.TCallabexTableType)newTableType;
                CachedCallabexTableType = callabexTableType;
            }
            else
            {
                motionTypes = 0xFFFFFFFF;
            }
            return motionTypes;
        }
        public string QueryMotionTypesString(out CallabexDiscoveryConstants.TCallabexTableType callabexTableType, CancellationToken? cancellationToken = default)
        {
            return MotionTypeToString(QueryMotionTypes(out callabexTableType, cancellationToken));
        }
        public string QueryMotionTypesText(CancellationToken? cancellationToken = default)
        {
            return MotionTypeToText(QueryMotionTypes(out _, cancellationToken));
        }
        /// <summary>
        /// Sends the new mask and table type and reads an Int32 status back, where 0 means the
        /// device accepted them.
        /// </summary>
        public bool SetMotionAndTableTypes(CallabexDiscoveryConstants.TCallabexTableType callabexTableType, uint motionTypes, CancellationToken? cancellationToken = default)
        {
            if (cancellationToken.HasValue)
            {
                if (cancellationToken.Value.IsCancellationRequested)
                {
                    return false;
                }
            }

            // Set Motion Types
            if (!IsCommandSupported(MotionTypesSetCommand, cancellationToken))
            {
                // The module doesn't support setting motion types.
                return false;
            }

            CallabexDiscoveryWriter writer = new CallabexDiscoveryWriter(MacAddress);
            writer.WriteCallabexHeader(MotionTypesSetCommand, MacAddress);
            // The mask is written before the table type, the same order QueryMotionTypes reads
            // them back.
            writer.Write(motionTypes);
            writer.Write((uint)callabexTableType);

            CallabexDiscoveryReader reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, ResponseTimeout);

            // With no reply the caches are left untouched, so later queries keep returning the old
            // values.
            if (reader == null)
            {
                return false;
            }

            int numBytesWritten = reader.ReadInt32();
            // On a zero status both caches take the new values, so the next query needs no round
            // trip. Any other status resets them to undefined and 0xFFFFFFFF, so the next query
            // asks the device.
            CachedCallabexTableType = (numBytesWritten == 0) ? callabexTableType : CallabexDiscoveryConstants.TCallabexTableType.TABLE_TYPE_UNDEFINED;
            CachedMotionTypes = (numBytesWritten == 0) ? motionTypes : 0xFFFFFFFF;
            return (numBytesWritten == 0);
        }
        #endregion

        #region Power-cycle Commands

        /// <summary>
        /// Same cache-then-device flow as QueryMotionTypes, returning the sentinel on cancel or no
        /// reply; the KnownMotionTypesBits fallback for an unsupported command is not cached, so
        /// IsCommandSupported is asked again next time.
        /// </summary>
        public uint QuerySupportedMotionTypes(CancellationToken? cancellationToken = default)
        {
            uint supportedMotionTypes = CachedSupportedMotionTypes;
            if (supportedMotionTypes != 0xFFFFFFFF)
            {
                return supportedMotionTypes;
            }

            if (cancellationToken.HasValue)
            {
                if (cancellationToken.Value.IsCancellationRequested)
                {
                    return 0xFFFFFFFF;
                }
            }

            // Query Motion Types
            if (!IsCommandSupported(SupportedMotionTypesCommand, cancellationToken))
            {
                // The module doesn't support this command, so return known supported types.
                return KnownMotionTypesBits;
            }

            CallabexDiscoveryWriter writer = new CallabexDiscoveryWriter(MacAddress);
            writer.WriteCallabexHeader(SupportedMotionTypesCommand, MacAddress);

            CallabexDiscoveryReader reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, ResponseTimeout);

            if (reader != null)
            {
                supportedMotionTypes = reader.ReadUInt32();
                CachedSupportedMotionTypes = supportedMotionTypes;
            }
            else
            {
                supportedMotionTypes = 0xFFFFFFFF;
            }
            return supportedMotionTypes;
        }
        public string QuerySupportedMotionTypesString(CancellationToken? cancellationToken = default)
        {
            return MotionTypeToString(QuerySupportedMotionTypes(cancellationToken));
        }

        /// <summary>
        /// Unlike the other network methods, this one checks no token before its first
        /// IsCommandSupported call and caches nothing; it returns null when the basic command is
        /// unsupported or no reply arrives.
        /// </summary>
        public ClearCoreInfo QueryVersionAndSerialNumberInfo(CancellationToken? cancellationToken = default)
        {
            if (!IsCommandSupported(VersionAndSerialNumberInfoCommand, cancellationToken))
            {
                return null;
            }

            CallabexDiscoveryWriter writer = new CallabexDiscoveryWriter(MacAddress);

            // When the extended command is supported it is sent instead, and each record in its
            // reply also carries a MAC address that must be read.
            bool includesMacAddress = IsCommandSupported(VersionAndSerialNumberInfoExCommand, cancellationToken);
            if (includesMacAddress)
            {
                writer.WriteCallabexHeader(VersionAndSerialNumberInfoExCommand, MacAddress);
            }
            else
            {
                writer.WriteCallabexHeader(VersionAndSerialNumberInfoCommand, MacAddress);
            }

            CallabexDiscoveryReader reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, ResponseTimeout);

            if (reader == null)
            {
                return null;
            }

            var deviceInfo = new ClearCoreInfo();

            // Reply layout: a UInt16 ClearCore number and a UInt16 record count, then per record
            // four UInt16 version parts and a UInt32 serial number, plus a MAC address for the
            // extended command. A count of 0 gives an info object with no records.
            deviceInfo.ClearCoreNumber = reader.ReadUInt16();
            for (int itemCount = reader.ReadUInt16(); itemCount > 0; itemCount--)
            {
                VersionAndSerialNumberRecord record = new VersionAndSerialNumberRecord();
                int major = reader.ReadUInt16();
                int minor = reader.ReadUInt16();
                int patchLevel = reader.ReadUInt16();
                int buildNumber = reader.ReadUInt16();
                // The version parts come from UInt16 reads, so they always fit the non-negative
                // range that the Version constructor requires.
                record.Version = new Version(major, minor, patchLevel, buildNumber);
                record.SerialNumber = reader.ReadUInt32();
                // Null marks records from the basic command as having no MAC address.
                record.MacAddress = null;
                if (includesMacAddress)
                {
                    record.MacAddress = reader.ReadMacAddress();
                }
                deviceInfo.VersionAndSerialNumberInfo.Add(record);
            }

            return deviceInfo;
        }
        #endregion

        #region Debugging Commands

        /// <summary>
        /// Returns the device's debug-level mask, or 0xFFFFFFFF when cancelled, unsupported or
        /// unanswered; nothing is cached.
        /// </summary>
        public uint QueryDebugLevel(CancellationToken? cancellationToken = default)
        {
            if (cancellationToken.HasValue)
            {
                if (cancellationToken.Value.IsCancellationRequested)
                {
                    return 0xFFFFFFFF;
                }
            }

            if (!IsCommandSupported(DebugLevelQueryCommand, cancellationToken))
            {
                // The module doesn't support this command
                return 0xFFFFFFFF;
            }

            CallabexDiscoveryWriter writer = new CallabexDiscoveryWriter(MacAddress);
            writer.WriteCallabexHeader(DebugLevelQueryCommand, MacAddress);

            CallabexDiscoveryReader reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, ResponseTimeout);

            if (reader != null)
            {
                return reader.ReadUInt32();
            }

            return 0xFFFFFFFF;
        }
        /// <summary>
        /// Any reply counts as success; its content is never read.
        /// </summary>
        public bool SetDebugLevel(uint enableLevels, uint disableLevels, CancellationToken? cancellationToken = default)
        {
            if (cancellationToken.HasValue)
            {
                if (cancellationToken.Value.IsCancellationRequested)
                {
                    return false;
                }
            }

            if (!IsCommandSupported(DebugLevelControlCommand, cancellationToken))
            {
                return false;
            }

            CallabexDiscoveryWriter writer = new CallabexDiscoveryWriter(MacAddress);
            writer.WriteCallabexHeader(DebugLevelControlCommand, MacAddress);
            // Only the low 16 bits of each argument are sent, so enableLevels 0x00010003 goes out
            // as 0x0003.
            writer.Write((ushort)enableLevels);
            writer.Write((ushort)disableLevels);

            CallabexDiscoveryReader reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, ResponseTimeout);

            return (reader != null);
        }
        /// <summary>
        /// Returns the device's log text split into lines, or null when cancelled, unsupported or
        /// unanswered.
        /// </summary>
        public string[] RetrieveLogBuffer(CancellationToken? cancellationToken = default)
        {
            if (cancellationToken.HasValue)
            {
                if (cancellationToken.Value.IsCancellationRequested)
                {
                    return null;
                }
            }

            if (!IsCommandSupported(DispenseDebugInfoQueryCommand, cancellationToken))
            {
                return null;
            }

            CallabexDiscoveryWriter writer = new CallabexDiscoveryWriter(MacAddress);
            writer.WriteCallabexHeader(DispenseDebugInfoQueryCommand, MacAddress);

            CallabexDiscoveryReader reader = CallabexDiscoveryHelpers.SendUdpMessageAndWaitForResponse(IpAddress, writer, cancellationToken, ResponseTimeout);

            if (reader != null)
            {
                var logBuffer = reader.ReadByteString();

                // Split keeps empty entries, so a buffer ending in a newline yields an empty last
                // element.
                return logBuffer.Split('\n');
            }

            return null;
        }
        #endregion
    }
}
