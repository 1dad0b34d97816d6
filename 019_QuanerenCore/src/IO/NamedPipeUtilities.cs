/*
 * Reads and writes length-prefixed strings on a stream. The prefix is a 4-byte integer in the
 * machine's byte order, and the payload is that many UTF-16 little-endian bytes. WriteString
 * writes the prefix and the data, then flushes. ReadString reads the prefix, returns null for
 * zero, rejects negative values, and collects the payload through ReadBytes. An empty string that
 * is written therefore reads back as null.
 */
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace Quaneren.Core.IO
{
    public static class NamedPipeUtilities
    {
        public static string ReadString(Stream stream)
        {
            // read length
            byte[] buffer = new byte[4];
            stream.Read(buffer, 0, 4);
            int readLen = System.BitConverter.ToInt32(buffer, 0);

            // if 0, no string present.
            if (readLen == 0)
                return null;

            if (readLen < 0)
                throw new InvalidDataException("The string length prefix is negative.");

            // read string
            byte[] data = ReadBytes(stream, readLen);

            System.Text.UnicodeEncoding uniEncoding = new System.Text.UnicodeEncoding();
            return uniEncoding.GetString(data);
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            using (MemoryStream data = new MemoryStream())
            {
                // The chunk is capped at 81920 bytes, so a large prefix does not allocate its full
                // size before any data arrives.
                byte[] chunk = new byte[System.Math.Min(count, 81920)];
                while (data.Length < count)
                {
                    int read = stream.Read(chunk, 0, (int)System.Math.Min(chunk.Length, count - data.Length));
                    // If the stream ends early, the loop stops and the returned array is shorter
                    // than count.
                    if (read <= 0)
                        break;
                    data.Write(chunk, 0, read);
                }
                return data.ToArray();
            }
        }

        public static int WriteString(Stream stream, string output)
        {
            System.Text.UnicodeEncoding uniEncoding = new System.Text.UnicodeEncoding();
            byte[] data = uniEncoding.GetBytes(output);

            // write length
            int len = data.Length;
            stream.Write(System.BitConverter.GetBytes(len), 0, 4);

            // write string
            stream.Write(data, 0, len);
            stream.Flush();
            // For example, "Hi" encodes to 4 bytes, so 8 is returned.
            return data.Length + 4; // The 4 bytes corresponds to the leading message length integer.
        }
    }
}
