/*
 * Reads a binary archive field by field on top of BinaryReader: object type tags, length-prefixed
 * strings in one-byte or two-byte characters, and polylines with float or double coordinates.
 * ReadObjectType, AddCacheEntry and ReadCStringArray share one list of type names. Each new-class
 * or null tag appends an entry to that list, and a later indexed tag looks a name up by its
 * position. Entries must therefore be added in the same order the stream introduced them, or
 * indices point at the wrong names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Quaneren.Core;
using Quaneren.Core.Geometry;

namespace Quaneren.Conversion.Pat
{
    public class CArchive : BinaryReader
    {
        /// <summary>
        /// These are the tag values for the first 16-bit word of an object; any other value is
        /// taken as IndexedClassTag plus a cache index.
        /// </summary>
        private const int NullClassTag = 0x0000;
        private const int NewClassTag = 0xFFFF;
        private const int BigObjectTag = 0x7FFF;
        private const int IndexedClassTag = 0x8000;

        /// <summary>
        /// Holds type names in the order the stream introduced them; index 0 is null from
        /// construction, so an indexed tag of exactly 0x8000 yields null.
        /// </summary>
        private readonly List<string> _cachedTypeList;

        public CArchive(Stream input)
            :base(input)
        {
            _cachedTypeList = new List<string> { null };
        }

      
        public CArchive(Stream input, Encoding encoding)
            : base(input, encoding)
        {
            _cachedTypeList = new List<string> { null };
            
        }


        /// <summary>
        /// Registers a type the stream introduces outside ReadObjectType, so later cache indices
        /// stay aligned with the stream.
        /// </summary>
        public void AddCacheEntry(string entry)
        {
            _cachedTypeList.Add(entry);
        }

        public string ReadObjectType()
        {
            ushort marker = ReadUInt16();

            if (marker == BigObjectTag)
            {
                throw new NotSupportedException("Big class tags are not yet supported.");
            }
           
            if (marker == NewClassTag)
            {
                // The 16-bit word after the new-class tag is read and discarded; then comes the
                // name length, then that many characters decoded with the reader's encoding.
                ReadUInt16();
                int nameLength = ReadUInt16();

                string typeName = new string(ReadChars(nameLength));
                _cachedTypeList.Add(typeName);
                return typeName;
            }
            if (marker == NullClassTag)
            {
                _cachedTypeList.Add(null);
                return null;
            }


            // Marker 0x8002 gives index 2, the second entry appended after the initial null.
            // Markers 0x0001 through 0x7FFE give a negative index and throw.
            int cacheIndex = marker - IndexedClassTag;
            if (cacheIndex < 0 || cacheIndex >= _cachedTypeList.Count)
            {
                throw new PatParseException("Invalid object type cache index.");
            }
            return _cachedTypeList[cacheIndex];
        }

        public double ReadPSXMLDouble()
        {
            // Rounds to eight decimal places, so 0.1234567891 reads as 0.12345679; ReadPoly64
            // builds its points from these rounded values.
            return Math.Round(ReadDouble(), 8);
        }

        public Poly2d ReadPoly32()
        {
            int ptCount = ReadUInt16();

            Poly2d poly = new Poly2d(ptCount);
            
            for (int i=0; i<ptCount; i++)
            {
                float x = ReadSingle();
                float y = ReadSingle();
                Point2d point = new Point2d(x, y);
                // A point is kept only if it is at least Vals.PerfectMatch from the last kept
                // point, so a run of repeats collapses to one; (0,0),(0,0),(1,0) keeps two points.
                if (poly.Count == 0)
                    poly.Add(point);
                else if (point.DistanceTo(poly[poly.Count - 1]) >= Vals.PerfectMatch)
                    poly.Add(point);
            }

            // Fewer than two kept points, including a zero count, yields null rather than an empty
            // or single-point polyline.
            if(poly.Count>1)
                return poly;

            return null;
        }
        
        public Poly2d ReadPoly64()
        {
            int ptCount = ReadUInt16();

            Poly2d poly = new Poly2d(ptCount);
            
            for (int i=0; i<ptCount; i++)
            {
                // Uses the same repeat filter and null rule as ReadPoly32, with coordinates
                // rounded before the distance test.
                Double x = ReadPSXMLDouble();                 
                Double y = ReadPSXMLDouble();
                Point2d point = new Point2d(x, y);
                if(poly.Count==0)
                    poly.Add(point);
                else if (point.DistanceTo(poly[poly.Count - 1]) >= Vals.PerfectMatch)
                    poly.Add(point);
            }

            if (poly.Count > 1)
                return poly;

            return null;
        }

        public string[] ReadCStringArray()
        {
            // Registers the array's type name in the cache before its items are read, so a later
            // indexed tag can refer to it.
            _cachedTypeList.Add("CStringArray");
            int count = ReadUInt16();
            var result = new string[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = ReadCString();
            }
            return result;
        }

        public string ReadCString()
        {
            string result = "";
            int isAscii = 1; // 1 for Ascii, 0 for Unicode
            // A length of uint.MaxValue marks wide characters, and a second length prefix follows.
            // For example, bytes FF FE FF 03 give the marker and then a length of 3, so six bytes
            // are read.
            uint len = GetStringLength();
            if (len == uint.MaxValue)
            {
                 // We have wide characters
                isAscii = 1 - isAscii;

                len = GetStringLength();
                // Two markers in a row yield an empty string.
                if (len == uint.MaxValue)
                    return result;
            }

            ulong charBytes = (ulong)len * (ulong)(2 - isAscii);
            // ReadBytes takes an int, so byte counts above int.MaxValue are rejected before the
            // cast.
            if (charBytes > int.MaxValue)
                throw new PatParseException("String length out of range.");

            if (len != 0)
            {
                Stream stream = this.BaseStream;
                // On seekable streams an over-long count fails here, before a buffer of that size
                // is allocated.
                if (stream.CanSeek && (long)charBytes > stream.Length - stream.Position)
                    throw new EndOfStreamException();

                byte[] bytes = this.ReadBytes((int)charBytes);
                if ((ulong)bytes.Length < charBytes)
                    throw new EndOfStreamException();

                StringBuilder sb = new StringBuilder();

                if (isAscii == 1)
                {
                    for (int i = 0; i < len; i++)
                    {
                        // Each one-byte character is widened straight to char, and the first zero
                        // byte ends the string early.
                        if (bytes[i] == 0)
                            break;
                        sb.Append((char)bytes[i]);
                    }

                }
                else
                {
                    for (int i = 0; i < len; i++)
                    {
                        // Two-byte characters are little-endian: the low byte comes first, then
                        // the high byte times 256.
                        sb.Append((char)(bytes[i * 2] + bytes[i * 2 + 1] * 256));
                    }
                }
                result = sb.ToString();
            }
            return result;
        }

        private uint GetStringLength()
        {
            // A single byte below 255 is the length itself. A 255 byte is followed by a 16-bit
            // word that is the length, the 0xFFFE wide marker, or 0xFFFF, which means a 32-bit
            // length follows.
            byte lenByte = this.ReadByte();
            if (lenByte < 255)
                return lenByte;

            ushort lenWord = ReadUInt16();
            if (lenWord == 0xFFFE)
                return uint.MaxValue;

            if (lenWord == 0xFFFF)
                return ReadUInt32();

            return lenWord;
        }
    }
}
