/*
 * Holds one discovered device's network details in two forms: typed values (uint, IPAddress,
 * byte[]) and string copies that the DataContract serializer writes to disk. Each typed property
 * setter rewrites its string copy, and OnDeserialized parses the strings back into the typed
 * fields after a read, so both forms stay in step. DevicesNeedsSaving compares two devices record
 * by record to decide whether the file on disk is out of date.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using Quaneren.Core.IO;

namespace Quaneren.Core.CallabexDiscovery;

/// <summary>
/// This data object is serialized to disk and used to cache the discovered network information.
/// </summary>
[DataContract (Name = "CallabexDevice", Namespace = "http://amxdevice.example/xml/amxdev")]
public class CallabexDiscoveryInfo
{
	/// <summary>
	/// Backing fields for the typed properties; they are not serialized themselves and are rebuilt
	/// from the string members in OnDeserialized.
	/// </summary>
	private uint		_devSig;
	private uint		_supportedBits;

	private IPAddress	_ipAddress;
	private IPAddress	_subnetMask;
	private IPAddress	_gatewayIp;

	public CallabexDiscoveryInfo() { }

	/// <summary>
	/// Assigns through the properties rather than the backing fields so that every string copy is
	/// filled as well. ComputerName takes the device's SerialNumber.
	/// </summary>
	public CallabexDiscoveryInfo(CallabexUdpDevice udpDevice, bool isLeadDevice)
	{
		DevSig          = udpDevice.Signature;
		SupportedBits   = udpDevice.SupportedFeatureBits;

		IpAddress       = udpDevice.IpAddress;
		SubnetMask      = udpDevice.SubnetMask;
		GatewayIp       = udpDevice.GatewayAddress;

		MacAddress      = udpDevice.MacAddress;

		ComputerName    = udpDevice.SerialNumber;
		IsLeadDevice    = isLeadDevice;
	}

	[DataMember (Name = "IsLeadDevice")]    public readonly bool IsLeadDevice;
	[DataMember (Name = "SerialNumber")]    public string ComputerName;
	[DataMember (Name = "Signature")]       public string SignatureStr;
	[DataMember (Name = "SupportedBits")]   public string SupportedBitsStr;
	/// <summary>
	/// The MAC is serialized as raw bytes next to MacAddressStr; OnDeserialized does not parse
	/// MacAddressStr, so this member alone restores MacAddress after a read.
	/// </summary>
	[DataMember (Name = "MacAddress")]      internal byte[] _macAddress;
	[DataMember (Name = "MacAddressStr")]   public string MacAddressStr;
	[DataMember (Name = "IPAddress")]       public string IpAddressStr;
	[DataMember (Name = "SubnetMask")]      public string SubnetMaskStr;
	[DataMember (Name = "GatewayIP")]       public string GatewayStr;

	[OnDeserialized]
	private void OnDeserialized(StreamingContext c)
	{
		// Resets to 0 first, so a missing or empty string leaves 0. A "0x" prefix selects hex;
		// otherwise NumberStyles.None accepts bare digits only. For example, "26" parses to 26 and
		// the setter rewrites SignatureStr as "0x0000001A". Bad text throws out of
		// deserialization.
		_devSig = 0;
		if (!String.IsNullOrEmpty(SignatureStr))
		{
			//Hex values expected:
			if (SignatureStr.StartsWith("0x")) {
				DevSig = UInt32.Parse(SignatureStr.Substring(2), System.Globalization.NumberStyles.HexNumber);
			} else {
				DevSig = UInt32.Parse(SignatureStr, System.Globalization.NumberStyles.None);
			}
		}

		_supportedBits = 0;
		if (!String.IsNullOrEmpty(SupportedBitsStr))
		{
			//Hex values expected:
			if (SupportedBitsStr.StartsWith("0x")) {
				SupportedBits = UInt32.Parse(SupportedBitsStr.Substring(2), System.Globalization.NumberStyles.HexNumber);
			} else {
				SupportedBits = UInt32.Parse(SupportedBitsStr, System.Globalization.NumberStyles.None);
			}
		}

		// An empty string leaves the address unset rather than failing to parse.
		if (!String.IsNullOrEmpty(IpAddressStr)) {
			IpAddress = IPAddress.Parse(IpAddressStr);
		}

		if (!String.IsNullOrEmpty(SubnetMaskStr)) {
			SubnetMask = IPAddress.Parse(SubnetMaskStr);
		}

		if (!String.IsNullOrEmpty(GatewayStr)) {
			GatewayIp = IPAddress.Parse(GatewayStr);
		}
	}

	public uint DevSig
	{
		get { return _devSig; }
		set {
			_devSig = value;
			// X8 gives eight uppercase hex digits, so 255 becomes "0x000000FF"; OnDeserialized
			// reads this form back through its hex branch.
			SignatureStr = String.Format("0x{0:X8}", value);
		}
	}

	public uint SupportedBits
	{
		get { return _supportedBits; }
		set {
			_supportedBits = value;
			SupportedBitsStr = String.Format("0x{0:X8}", value);
		}
	}

	public byte[] MacAddress
	{
		get { return _macAddress; }
		set {
			_macAddress = value;
			MacAddressStr = value == null ? "" : CallabexDiscoveryConstants.MacAddressToString(value);
		}
	}

	public IPAddress IpAddress
	{
		get { return _ipAddress; }
		set {
			_ipAddress = value;
			IpAddressStr = value == null ? "" : value.ToString();
		}
	}

	public IPAddress SubnetMask
	{
		get { return _subnetMask; }
		set {
			_subnetMask = value;
			SubnetMaskStr = value == null ? "" : value.ToString();
		}
	}

	public IPAddress GatewayIp
	{
		get { return _gatewayIp; }
		set {
			_gatewayIp = value;
			// An address whose integer form is 0 is stored as "", so after a reload GatewayIp
			// stays unset.
			GatewayStr = value == null || NetworkUtilities.GetIntIpAddress(value) == 0 ? "" : value.ToString();
		}
	}

	/// <summary>
	/// Compares the signature and bits numerically, and the address strings and ComputerName
	/// ordinally; MacAddress and IsLeadDevice take no part. A null info or null string throws.
	/// </summary>
	public bool DataEquals(CallabexDiscoveryInfo info)
	{
		return (DevSig == info.DevSig) &&
		       (SupportedBits == info.SupportedBits) &&
		       (IpAddressStr.Equals(info.IpAddressStr, StringComparison.Ordinal)) &&
		       (SubnetMaskStr.Equals(info.SubnetMaskStr, StringComparison.Ordinal)) &&
		       (GatewayStr.Equals(info.GatewayStr, StringComparison.Ordinal)) &&
		       (ComputerName.Equals(info.ComputerName, StringComparison.Ordinal));
	}

	/// <summary>
	/// Two nulls give false and a single null gives true. Otherwise the lists must match in count
	/// and pairwise in order, so the same records in a different order count as a change.
	/// </summary>
	public static bool DevicesNeedsSaving(ICallabexUdpDevice device1, ICallabexUdpDevice device2)
	{
		if (device1 == null || device2 == null) return !Equals(device1, device2);

		IReadOnlyList<CallabexDiscoveryInfo> infos1 = device1.CreateDiscoveryInfo();
		IReadOnlyList<CallabexDiscoveryInfo> infos2 = device2.CreateDiscoveryInfo();

		if (infos1.Count != infos2.Count) return true;

		for (int i = 0; i < infos1.Count; i++)
		{
			CallabexDiscoveryInfo info1 = infos1[i];
			CallabexDiscoveryInfo info2 = infos2[i];
			if (!info1.DataEquals(info2)) return true;
		}

		return false;
	}
}
