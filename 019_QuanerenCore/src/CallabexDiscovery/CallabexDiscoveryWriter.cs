using System;
using System.Linq;
using System.Net;
using System.Text;
using Quaneren.Core.IO;
using System.IO;

namespace Quaneren.Core.CallabexDiscovery;

/// <summary>
/// Used to write updates to an CallabexDiscoveryWriteStream to be sent to the AmxdDevice
/// </summary>
public class CallabexDiscoveryWriter : BinaryWriter
{
	private readonly byte[] _uint32Buffer = new byte[4];
	private readonly byte[] _macAddress;

	/// <summary>
	/// Creates a Stream for use in the device-->AMS direction
	/// </summary>
	public CallabexDiscoveryWriter() : base(new MemoryStream()) { _macAddress = null; }

	/// <summary>
	/// Throws NullReferenceException rather than ArgumentException when the MAC is null.
	/// </summary>
	public CallabexDiscoveryWriter(byte[] macAddress) : base(new MemoryStream())
	{
		if (macAddress.Length != 6) throw new ArgumentException("Invalid MAC Address");

		_macAddress = macAddress;
	}

	//------------------------------------------------------------------------------------------

	public CallabexDiscoveryWriter(uint commandId, byte[] macAddress) : this(macAddress)
	{
		WriteCallabexHeader(commandId, macAddress);
	}

	public byte[] MacAddress => _macAddress;

	public void Clear()
	{
		var stream = BaseStream;
		stream.Seek(0, SeekOrigin.Begin);
		// Empties the buffer so one writer can build several messages in turn.
		stream.SetLength(0);
	}

	public byte[] ToMessage()
	{
		if (BaseStream is not MemoryStream ms) return null;
		var data = ms.ToArray();
		var length = (uint)data.Length;
		// Shorter than the 12-byte header means no full header was written.
		if (length < 12) return null;

		// Overwrites the placeholder length in WriteCallabexHeader with the real size, e.g. a bare MAC
		// header becomes 18.
		data.WriteUInt32(length, 4);
		return data;
	}

	public void WriteSignature(uint signature) {
		_uint32Buffer.WriteSignature(signature);
		Write(_uint32Buffer);
	}

	public void WriteMacAddress(byte[] macAddress) {
		if (macAddress.Length != 6) throw new ArgumentException("Invalid MAC Address");
		Write(macAddress);
	}

	//------------------------------------------------------------------------------------------
	// The byte count is written as a 7 bit encoded int, followed by the number of bytes

	public void WriteByteString(string byteString)
	{
		byte[] utfBytes = Encoding.UTF8.GetBytes(byteString);
		Write7BitEncodedInt(utfBytes.Length);
		Write(utfBytes);
	}

	//------------------------------------------------------------------------------------------

	public void WriteIpAddress(IPAddress ipAddress) => base.Write(NetworkUtilities.GetIntIpAddress(ipAddress));

	public void WriteOptionalIpAddress(IPAddress ipAddress)
	{
		if (ipAddress == null) {
			// A null address is sent as four zero bytes.
			Write(0);
		}
		else {
			WriteIpAddress(ipAddress);
		}
	}

	//------------------------------------------------------------------------------------------    
	// Network order defaults to little endian

	public override void Write(uint   uint32) => base.Write((uint)IPAddress.HostToNetworkOrder((int)uint32));
	/// <summary>
	/// Integers are written big-endian so they match CallabexDiscoveryReader.
	/// </summary>
	public override void Write(int   int32) => base.Write(IPAddress.HostToNetworkOrder(int32));
	public override void Write(ushort uint16) => base.Write((ushort)IPAddress.HostToNetworkOrder((short)uint16));
	public override void Write(short int16) => base.Write(IPAddress.HostToNetworkOrder(int16));
	public override void Write(ulong  uint64) => base.Write((ulong)IPAddress.HostToNetworkOrder((long)uint64));
	public override void Write(long  int64) => base.Write(IPAddress.HostToNetworkOrder(int64));

	//------------------------------------------------------------------------------------------
	/*
	 * The protocol message format is:
	 * "CALLABEX",  0x00,      \4==Length,           \4==ID & MAC, \6==CALLABEX MAC, (Commands begin here)
	 *  41 4D 58 00   00 00 00 12   80 01 00 10   7D 33 92 B0 61 7E
	 */

	public void WriteCallabexHeader(uint commandId) {
		WriteSignature(0x414D5800u);
		// Placeholder only; ToMessage replaces it with the real length.
		Write(12);
		Write(commandId);
	}

	public void WriteCallabexHeader(uint commandId, byte[] macAddress)
	{
		if (macAddress == null) throw new ArgumentException("Invalid MAC Address");

		WriteSignature(0x414D5800u);
		Write(18);
		Write(commandId);
		WriteMacAddress(macAddress);
	}

	//------------------------------------------------------------------------------------------

	/*
	 * Once discovered, the AMS controlling the device can assigns it's IP, subnet and gateway.
	 * This routine writes the protocol message to the device expecting an CallabexDevice message as a reply.
	 */
	public void WriteChangeIPv4Request(IPAddress ipAddress, IPAddress subnetMask, IPAddress gateway = null) {
		WriteCallabexHeader(0x00AE0002u, _macAddress);

		// 0 selects a static address; WriteUseDhcpRequest sends 1 in the same slot.
		Write(0);
		WriteOptionalIpAddress(ipAddress);
		WriteOptionalIpAddress(subnetMask);
		WriteOptionalIpAddress(gateway);
	}

	public void WriteUseDhcpRequest(IPAddress gateway = null)
	{
		WriteCallabexHeader(0x00AE0002u, _macAddress);

		Write(1u);
		// With DHCP, address and mask are sent as zero and only the gateway may carry a value.
		WriteOptionalIpAddress(null);
		WriteOptionalIpAddress(null);
		WriteOptionalIpAddress(gateway);
	}

	/*
	 * Allows the lead device name to be changed after the discovery protocol is established.
	 */
	public void WriteChangeNameRequest(string newName) {
		WriteCallabexHeader(0x00AE0003u, _macAddress);
		WriteByteString(newName);
	}

	//------------------------------------------------------------------------------------------

	public void WriteQueryFileSizeRequest(string fileName)
	{
		WriteCallabexHeader(0x00AE0007u, _macAddress);
		WriteByteString(fileName);
	}

	/*
	 *  Computes what the file header size will be so as not to exceed the buffer size
	 */
	public static uint CalcFileWriteHeaderSize(string fileName)
	{
		// 22 is the 18-byte header plus the 4-byte file offset.
		uint headerSize = 22;

		//Note: This encoder breaks byte-counts >127 into multiple bytes.
		int byteCount = Encoding.UTF8.GetBytes(fileName).Length;
		// Adds the name bytes plus one length byte; each further 127 adds a byte, e.g. 200 bytes
		// gives 22 + 201 + 1 = 224.
		headerSize += (uint)(byteCount + 1);
		while (byteCount > 127) {
			byteCount -= 127;
			headerSize += 1;
		}

		return headerSize;
	}

	public void WriteSaveFileRequest(string fileName, uint fileOffest, byte[] fileBytes)
	{
		WriteCallabexHeader(0x00AE0008u, _macAddress);
		Write(fileOffest);
		WriteByteString(fileName);
		Write(fileBytes);

		// 65507 is the largest IPv4 UDP payload. The check runs after writing, so an oversized
		// buffer is already filled when it throws; call Clear before reusing the writer.
		if (BaseStream.Length > 65507)
			throw new ArgumentOutOfRangeException();
	}

	public void WriteSaveFileRequest(string fileName, uint fileOffest, byte[] fileBytes, int index, int count)
	{
		WriteCallabexHeader(0x00AE0008u, _macAddress);
		Write(fileOffest);
		WriteByteString(fileName);
		Write(fileBytes, index, count);

		if (BaseStream.Length > 65507)
			throw new ArgumentOutOfRangeException();
	}

	public void WriteQueryFileRequest(string fileName, uint fileOffest)
	{
		WriteCallabexHeader(0x00AE0009u, _macAddress);
		Write(fileOffest);
		WriteByteString(fileName);
	}

	public void WriteDeleteFileRequest(string fileName)
	{
		WriteCallabexHeader(0x00AE000Cu, _macAddress);
		WriteByteString(fileName);
	}
}
