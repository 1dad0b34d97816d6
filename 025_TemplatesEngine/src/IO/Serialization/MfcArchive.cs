/*
 * Reads a binary archive laid out in the MFC serialization style, built on BinaryReader.
 * ReadObjectType decodes a 16-bit class tag and records entries in a load list, so that later
 * indexed tags can refer back to earlier class names. The point and polygon readers drop
 * consecutive points closer than 0.001, and they return null when fewer than two points remain.
 * ReadCString gets its lengths from GetStringLength and switches to two-byte characters after a
 * Unicode marker. Calls must follow the stream's write order, because every object tag and every
 * string array adds entries to the load list.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Templates.Engine.Exceptions;
using Quaneren.Core.Geometry;

namespace Templates.Engine.IO.Serialization
{
    /// <summary>
    /// It emulates CArchive.
    /// It implements (partially) Microsoft's Foundation Class binary file format.
    /// If you are interested it is at:
    /// https://msdn.microsoft.com/en-US/library/c5w64c3b.aspx
    /// </summary>
    internal class MfcArchive : BinaryReader
    {
        public MfcArchive(Stream input): this(input, Encoding.UTF8)
        {
        }

        public MfcArchive(Stream input, Encoding encoding) : base(input, encoding)
        {
            // Index 0 is seeded with a null entry, so the first real entry lands at index 1,
            // matching tag 0x8001.
            _cachedLoadList = new List<KeyValuePair<string,int>>
            {
                new KeyValuePair<string, int>(null, -1)
            };
        }

        /// <summary>
        /// Each entry pairs a class name with -1. Indexed tags are resolved against positions in
        /// this list, so any read that skips an entry shifts every later lookup.
        /// </summary>
        private readonly List<KeyValuePair<string, int>> _cachedLoadList;

        public List<KeyValuePair<string, int>> CachedLoadList
        {
            get { return _cachedLoadList; }
        }

        private const int NullClassTag = 0;
        private const int NewClassTag = 0xFFFF;
        private const int BigObjectTag = 0x7FFF;
        private const int IndexedClassTag = 0x8000;

        public string ReadObjectType()
        {
            var tag = ReadUInt16();

            if (tag == BigObjectTag)
            {
                throw new NotSupportedException("Big class tags are not yet supported.");
            }

            if (tag == NewClassTag)
            {
                // The schema number is read and discarded only to keep the stream aligned.
                ReadUInt16(); // schema

                var length = ReadUInt16();

                var name = new string(ReadChars(length));

                var item = new KeyValuePair<string, int>(name, -1);

                // A new class takes two slots. From the seeded list, the first new class lands at
                // indices 1 and 2, so tag 0x8001 or 0x8002 later returns its name.
                _cachedLoadList.Add(item);
                _cachedLoadList.Add(item);
                
                return name;
            }

            if (tag == NullClassTag)
            {
                _cachedLoadList.Add(new KeyValuePair<string, int>(null, -1));
                return null;
            }

            // Tag 0x8003 gives index 3. Any other tag below 0x8000 gives a negative index, for
            // example 0x0001 gives -32767, and the check below rejects it.
            var cacheIndex = tag - IndexedClassTag;

            if (cacheIndex < 0 || cacheIndex >= _cachedLoadList.Count)
                throw new TplParseException("Invalid object type cache index.");

            // Re-appending the looked-up entry means each indexed tag also takes one slot.
            _cachedLoadList.Add(_cachedLoadList[cacheIndex]); // Above indexes start at 1.

            return _cachedLoadList[cacheIndex].Key;
        }

        public double ReadPsxmlDouble()
        {
            // Doubles are rounded to 8 decimal places, so 0.123456789 becomes 0.12345679.
            return Math.Round(ReadDouble(), 8);
        }

        public Point2d ReadPoint2D()
        {
            return new Point2d(ReadPsxmlDouble(), ReadPsxmlDouble());
        }

        public int ReadCount()
        {
            return ReadUInt16();
        }

        public Poly2d ReadPoly32()
        {
            // The count is 16-bit, so a polygon holds at most 65535 points. These coordinates are
            // single precision and are not rounded.
            var count = ReadUInt16();

            var poly = new Poly2d(count);

            for (var i = 0; i < count; ++i)
            {
                var x = ReadSingle();
                var y = ReadSingle();

                var p = new Point2d(x, y);

                if (poly.Count == 0)
                {
                    poly.Add(p);
                }
                else if (p.DistanceTo(poly[poly.Count - 1]) >= 0.001)
                {
                    poly.Add(p);
                }
            }

            // A polygon that collapses to one point, or has none, comes back as null, so callers
            // must check the result.
            if (poly.Count > 1)
            {
                return poly;
            }

            return null;
        }

        /// <summary>
        /// Works like ReadPoly32, but the coordinates are doubles rounded through ReadPsxmlDouble.
        /// </summary>
        public Poly2d ReadPoly64()
        {
            var count = ReadUInt16();

            var poly = new Poly2d(count);

            for (var i = 0; i < count; ++i)
            {
                var x = ReadPsxmlDouble();
                var y = ReadPsxmlDouble();

                var p = new Point2d(x, y);

                if (poly.Count == 0)
                {
                    poly.Add(p);
                }
                else if (p.DistanceTo(poly[poly.Count - 1]) >= 0.001)
                {
                    poly.Add(p);
                }
            }

            if (poly.Count > 1)
            {
                return poly;
            }

            return null;
        }

        public string[] ReadCStringArray()
        {
            // The array takes a load-list slot even though no class tag is read from the stream.
            _cachedLoadList.Add(new KeyValuePair<string, int>("CStringArray", -1));

            var count = ReadUInt16();

            var result = new string[count];

            for (var i = 0; i < count; ++i)
            {
                result[i] = ReadCString();
            }

            return result;
        }

        public string ReadCString()
        {
            var str = "";
            var ansi = 1;
            var nuChars = GetStringLength();

            // A Unicode marker is followed by the real length. If a second marker follows, an
            // empty string is returned.
            if (nuChars == uint.MaxValue)
            {
                ansi = 1 - ansi;
                nuChars = GetStringLength();

                if (nuChars == uint.MaxValue) 
                {
                    return str;
                }
            }

            var nuBytes = (ulong)nuChars;
            // For two-byte strings the byte count is doubled, so 5 characters need 10 bytes.
            nuBytes += nuBytes * (ulong)(1 - ansi);

            // The length is rejected if it exceeds int range or, on a seekable stream, the bytes
            // left to read.
            if (nuBytes > int.MaxValue ||
                (BaseStream.CanSeek && nuBytes > (ulong)Math.Max(0L, BaseStream.Length - BaseStream.Position)))
            {
                throw new TplParseException("Invalid string length.");
            }

            {
                if (nuChars > 0)
                {
                    var c = ReadBytes((int)nuBytes);

                    if ((ulong)c.Length < nuBytes)
                        throw new TplParseException("Unexpected end of string data.");

                    var sb = new StringBuilder();

                    if (ansi != 0)
                    {
                        for (var n = 0; n < nuChars; ++n)
                        {
                            // Each byte maps directly to a char, and reading stops at the first
                            // zero byte.
                            if (c[n] == 0)
                                break; // don't copy the terminator
                            sb.Append((char)c[n]);
                        }
                    }
                    else
                    {
                        for (var n = 0; n < nuChars; ++n)
                        {
                            // Characters are stored low byte first. The pair 0x41 0x00 gives 'A'.
                            sb.Append((char)(c[n * 2] + c[n * 2 + 1] * 256));
                        }
                    }

                    str = sb.ToString();
                }
            }

            return str;
        }

        private uint GetStringLength()
        {
            // A first byte below 0xFF is the length itself. Otherwise a 16-bit value follows:
            // 0xFFFE marks Unicode, and 0xFFFF means a 32-bit length follows. For example, FF FF
            // FF 10 00 00 00 gives 16.
            uint nNewLen = ReadByte();

            if (nNewLen < 0xFF)
            {
               return nNewLen;
            }

            uint wNewLen = ReadUInt16();

            if (wNewLen == 0xFFFE)
            {
                // Unicode string marker
                return uint.MaxValue;
            }

            if (wNewLen == NewClassTag)
            {
                // 32-bit length
                return ReadUInt32();
            }

            return wNewLen;
        }
    }
}
