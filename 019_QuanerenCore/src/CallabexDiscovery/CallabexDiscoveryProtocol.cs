using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Quaneren.Core.IO;

namespace Quaneren.Core.CallabexDiscovery;

/// <summary>
/// A set of convenience methods for writing the CallabexDiscoveryReadStream based on the byte buffer.
/// </summary>
public static class CallabexDiscoveryExtensions
{
	/// <summary>
	/// Reads four bytes big-endian, e.g. 41 4D 58 00 gives 0x414D5800.
	/// </summary>
	public static uint ReadSignature(this byte[] buffer, int startIndex = 0) => (uint)buffer[startIndex] << 24 | (uint)buffer[startIndex + 1] << 16 | (uint)buffer[startIndex + 2] << 8 | (uint)buffer[startIndex + 3];
	public static uint ReadUInt32(this byte[] buffer, int startIndex = 0) => (uint)buffer[startIndex] << 24 | (uint)buffer[startIndex + 1] << 16 | (uint)buffer[startIndex + 2] <<  8 | (uint)buffer[startIndex + 3];

	public static void WriteSignature(this byte[] buffer, uint signature, int startIndex = 0)
	{
		buffer[startIndex] = (byte)(signature >> 24);
		buffer[startIndex + 1] = (byte)(signature >> 16);
		buffer[startIndex + 2] = (byte)(signature >>  8);
		buffer[startIndex + 3] =  (byte)signature;
	}

	public static void WriteUInt32(this byte[] buffer, uint value, int startIndex = 0)
	{
		buffer[startIndex] = (byte)(value >> 24);
		buffer[startIndex + 1] = (byte)(value >> 16);
		buffer[startIndex + 2] = (byte)(value >>  8);
		buffer[startIndex + 3] =  (byte)value;
	}

	/// <summary>
	/// The command ID sits after the 4-byte signature and 4-byte length.
	/// </summary>
	public static uint ReadCommandId(this byte[] buffer) => ReadUInt32(buffer, 8);
}

/// <summary>
/// Wrap a stream to ensure data used for protocol commands is formatted correctly.
/// </summary>
public class CallabexDiscoveryReader : BinaryReader
{
	public CallabexDiscoveryReader(Stream input) : base(input) { }
	public CallabexDiscoveryReader(Stream input, Encoding encoding) : base(input, encoding) { }
	public CallabexDiscoveryReader(Stream input, Encoding encoding, bool leaveOpen) : base(input, encoding, leaveOpen) { }
	public CallabexDiscoveryReader(byte[] data) : this(new MemoryStream(data)) { }

	public long Length => BaseStream.Length;
	public long Position => BaseStream.Position;
	public long Remaining => BaseStream.Length - BaseStream.Position;

	public virtual uint ReadSignature() => ReadBytes(4).ReadSignature();

	public virtual byte[] ReadMacAddress() => ReadBytes(6);

	//------------------------------------------------------------------------------------------
	// The byte count is read as a 7 bit encoded int, followed by the number of bytes

	public virtual string ReadByteString()
	{
		int byteCount = Read7BitEncodedInt();
		// A zero count yields an empty string; a corrupt negative encoding also yields empty
		// rather than throwing.
		if (byteCount <= 0) return "";
		byte[] utfBytes = ReadBytes(byteCount);
		return Encoding.UTF8.GetString(utfBytes);
	}

	//------------------------------------------------------------------------------------------

	public virtual IPAddress ReadIpAddress() => new IPAddress(base.ReadUInt32());

	//------------------------------------------------------------------------------------------
	// Network order defaults to little endian

	public override uint  ReadUInt32() => (uint)IPAddress.NetworkToHostOrder(base.ReadInt32());
	/// <summary>
	/// Multi-byte integers are big-endian on the wire; these overrides swap them to host order.
	/// </summary>
	public override int   ReadInt32() => IPAddress.NetworkToHostOrder(base.ReadInt32());
	public override ushort ReadUInt16() => (ushort)IPAddress.NetworkToHostOrder(base.ReadInt16());
	public override short ReadInt16() => IPAddress.NetworkToHostOrder(base.ReadInt16());
	public override long  ReadInt64() => IPAddress.NetworkToHostOrder(base.ReadInt64());
	public override ulong ReadUInt64() => (ulong)IPAddress.NetworkToHostOrder(base.ReadInt64());

	/// <summary>
	/// Intel endian values converted to network order by type-punning the union
	/// </summary>
	[System.Runtime.InteropServices.StructLayout (System.Runtime.InteropServices.LayoutKind.Explicit)]
	private struct FloatUnion
	{
		public FloatUnion(uint fui) : this() { i = fui; }
		public FloatUnion(float fuf) : this() { f = fuf; }

		[System.Runtime.InteropServices.FieldOffset(0)] public uint i;
		[System.Runtime.InteropServices.FieldOffset(0)] public float f;
	}

	/// <summary>
	/// Bits are read big-endian as an integer and then reinterpreted as a float.
	/// </summary>
	public float ReadFloat() => new FloatUnion(ReadUInt32()).f;

	//------------------------------------------------------------------------------------------

	/// The protocol message format is:
	/// "CALLABEX",  0x00,      \4==Length,           \4==ID & MAC, \6==CALLABEX MAC, (Commands begin here)
	///  41 4D 58 00   00 00 00 12   80 01 00 10   7D 33 92 B0 61 7E

	public uint ValidateCallabexMessage(byte[] macAddress)
	{
		if (ReadSignature() != 0x414D5800u) return 0;

		uint messageLen = ReadUInt32();
		// The declared length must match the whole buffer exactly; 18 is the header with MAC and
		// no command data.
		if (messageLen < 18 || messageLen != Length) return 0;

		uint msgid = ReadUInt32();
		// Only replies are accepted: the high bit must be set and bits 16 to 30 must equal 0x00AE,
		// e.g. 0x80AE0002.
		if (((msgid & 0x7FFF0000u) != 0x00AE0000u) ||
		    ((msgid & 0x80000000u) == 0)) return 0;

		//Compare MAC address if filter address provided
		byte[] mac_addr = ReadMacAddress();
		// A null filter accepts any MAC, but the six bytes are still consumed.
		if ((macAddress != null) && !macAddress.SequenceEqual(mac_addr)) return 0;

		// Returns 0 on any failure, so callers must not expect a valid message ID of 0.
		return msgid;
	}

	public bool ValidateCallabexMessage(byte[] macAddress, uint expectedMsg) => ValidateCallabexMessage(macAddress) == expectedMsg;
}
