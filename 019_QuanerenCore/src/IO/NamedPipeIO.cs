/*
 * Frames messages on a stream as a 4-byte length prefix in BitConverter's machine byte order,
 * followed by the payload, with text carried as UTF-16 little-endian via Encoding.Unicode. Writers
 * send the prefix, then the payload in slices of at most MaximumTransmissionSize bytes. Readers
 * take the prefix with ReadLength or the async read, then gather the payload with ReadPayload.
 * ReadAsync keeps reading one message after another by starting itself again from each
 * continuation, until the stream ends or cancellation is requested. Nothing is shared between
 * calls except the stream itself.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Quaneren.Core.IO
{
    public static class NamedPipeIO
    {
        #region Properties
        /// <summary>
        /// Upper bound on a single Read or Write call; payloads larger than this are moved in
        /// several slices.
        /// </summary>
        public const int MaximumTransmissionSize = 65000;
        public const int LengthByteCount = 4;
        #endregion

        #region Functions
        /// <summary>
        /// Keeps reading into bytes at offset until expectedByteCount bytes are in, the stream ends
        /// or cancellation is requested, so a short first Read is completed rather than misparsed.
        /// Example: expected 4, actual 1 asks for 3 bytes at offset 1.
        /// </summary>
        private static void ValidateRead(Stream stream, int offset, int expectedByteCount, int actualByteCount, ref byte[] bytes, CancellationToken cancellationToken)
        {
            if (actualByteCount >= expectedByteCount || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            int byteCount = actualByteCount;
            while (byteCount < expectedByteCount && !cancellationToken.IsCancellationRequested)
            {
                int newByteCount = stream.Read(bytes, offset + byteCount, expectedByteCount - byteCount);
                if (newByteCount == 0)
                {
                    // We're done. Boo.
                    break;
                }

                byteCount += newByteCount;
            }
        }

        private static int ReadLength(Stream stream)
        {
            byte[] bytes = new byte[LengthByteCount];
            int newByteCount = stream.Read(bytes, 0, LengthByteCount);
            // A zero-byte first read means end of stream; returning 0 makes ReadBytes yield null.
            if (newByteCount == 0)
            {
                return 0;
            }
            ValidateRead(stream, 0, LengthByteCount, newByteCount, ref bytes, CancellationToken.None);
            // The four bytes are decoded in this machine's byte order, matching what
            // BitConverter.GetBytes produces in Write.
            return BitConverter.ToInt32(bytes, 0);
        }

        private static int GetReadOrWriteCount(int index, int length)
        {
            // Example: length 150000 at index 130000 gives min(20000, 65000) = 20000, the final
            // slice.
            return Math.Min(length - index, MaximumTransmissionSize);
        }

        private static byte[] ReadPayload(Stream stream, int length, CancellationToken cancellationToken)
        {
            // The scratch buffer is never bigger than the message, so a 10-byte message allocates
            // 10 bytes rather than 65000.
            byte[] chunk = new byte[Math.Min(length, MaximumTransmissionSize)];
            using (MemoryStream buffer = new MemoryStream(chunk.Length))
            {
                int index = 0;
                while (index < length && !cancellationToken.IsCancellationRequested)
                {
                    int count = stream.Read(chunk, 0, GetReadOrWriteCount(index, length));
                    if (count == 0)
                    {
                        // End of stream or cancellation returns whatever has arrived, which can be
                        // shorter than length.
                        break;
                    }
                    buffer.Write(chunk, 0, count);
                    index += count;
                }
                return buffer.ToArray();
            }
        }

        public static byte[] ReadBytes(Stream stream)
        {
            int length = ReadLength(stream);
            // Covers end of stream as well as any zero or negative prefix.
            if (length < 1)
            {
                return null;
            }

            return ReadPayload(stream, length, CancellationToken.None);
        }

        public static string ReadString(Stream stream)
        {
            byte[] bytes = ReadBytes(stream);
            if (bytes == null || bytes.Length == 0)
            {
                return "";
            }
            return Encoding.Unicode.GetString(bytes);
        }
        private static void ContinueReadAsync(Stream stream, CancellationToken cancellationToken, Action<string> processAction, Task<int> previousTask, byte[] lengthBytes)
        {
            // A zero-byte prefix read means the stream has ended, which stops the loop.
            if (previousTask.Result == 0 || cancellationToken.IsCancellationRequested)
            {
                return;
            }
            ValidateRead(stream, 0, LengthByteCount, previousTask.Result, ref lengthBytes, cancellationToken);

            int length = BitConverter.ToInt32(lengthBytes, 0);
            // Empty messages carry nothing for processAction, so reading moves straight on to the
            // next prefix.
            if (length < 1)
            {
                ReadAsync(stream, cancellationToken, processAction);
                return;
            }

            // The payload is read synchronously on the continuation's thread, not with ReadAsync.
            byte[] bytes = ReadPayload(stream, length, cancellationToken);

            if (processAction != null)
            {
                processAction(Encoding.Unicode.GetString(bytes));
            }
            ReadAsync(stream, cancellationToken, processAction);
        }
        /// <summary>
        /// The returned task finishes once the first message has been handled. Later messages are
        /// read by chains started inside each continuation, and this task does not wait for them.
        /// </summary>
        public static Task ReadAsync(Stream stream, CancellationToken cancellationToken, Action<string> processAction)
        {
            byte[] lengthBytes = new byte[LengthByteCount];
            return stream.ReadAsync(lengthBytes, 0, LengthByteCount, cancellationToken).ContinueWith(t => ContinueReadAsync(stream, cancellationToken, processAction, t, lengthBytes), cancellationToken);
        }

        public static int Write(Stream stream, byte[] bytes)
        {
            // bytes must be non-null; its length becomes the prefix the reader uses to know how
            // much payload follows.
            byte[] lengthBytes = BitConverter.GetBytes(bytes.Length);
            stream.Write(lengthBytes, 0, lengthBytes.Length);

            for (int index = 0; index < bytes.Length; index += MaximumTransmissionSize)
            {
                int byteCount = GetReadOrWriteCount(index, bytes.Length);
                stream.Write(bytes, index, byteCount);
            }
            stream.Flush();
            // Example: 70000 bytes go out after the prefix as 65000 then 5000, and 70004 is
            // returned.
            return lengthBytes.Length + bytes.Length;
        }

        public static int Write(Stream stream, string text)
        {
            return Write(stream, Encoding.Unicode.GetBytes(text));
        }

        private static void WriteLengthAsync(Stream stream, int length)
        {
            byte[] lengthBytes = BitConverter.GetBytes(length);
            // Blocks until the prefix is written, so it precedes the payload the caller starts
            // next.
            stream.WriteAsync(lengthBytes, 0, lengthBytes.Length, CancellationToken.None).GetAwaiter().GetResult();
        }

        public static Task WriteAsync(Stream stream, byte[] bytes)
        {
            WriteLengthAsync(stream, bytes.Length);
            return WritePayloadAsync(stream, bytes);
        }

        private static async Task WritePayloadAsync(Stream stream, byte[] bytes)
        {
            for (int index = 0; index < bytes.Length; index += MaximumTransmissionSize)
            {
                int byteCount = GetReadOrWriteCount(index, bytes.Length);
                await stream.WriteAsync(bytes, index, byteCount, CancellationToken.None).ConfigureAwait(false);
            }
            await stream.FlushAsync(CancellationToken.None).ConfigureAwait(false);
        }


        public static Task WriteAsync(Stream stream, string text)
        {
            return WriteAsync(stream, Encoding.Unicode.GetBytes(text));
        }
        public static Task WriteAsync(MemoryStream sourceStream, Stream destinationStream)
        {
            // The prefix is the stream's whole Length, while CopyToAsync copies from the current
            // Position onward.
            WriteLengthAsync(destinationStream, (int)sourceStream.Length);
            return sourceStream.CopyToAsync(destinationStream);
        }
        public static Task WriteAsync(FileStream sourceStream, Stream destinationStream)
        {
            // Checked before anything is written, so an oversize file leaves the destination
            // untouched; otherwise the length fits the int cast used for the prefix.
            if (sourceStream.Length > int.MaxValue)
            {
                throw new InvalidOperationException("File source too large to send.");
            }
            WriteLengthAsync(destinationStream, (int)sourceStream.Length);
            return sourceStream.CopyToAsync(destinationStream);
        }
        #endregion
    }
}
