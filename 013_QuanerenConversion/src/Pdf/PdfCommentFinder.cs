using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Quaneren.Conversion.Pdf
{
    /// <summary>
    /// Scans a raw PDF byte stream for an ASCII marker without loading the whole file, keeping a
    /// tail of each block so a marker split across two reads is still found.
    /// </summary>
    public static class PdfCommentFinder
    {
        public static bool FindComment(Stream fs, string filePath, string target)
        {
            byte[] pattern = Encoding.ASCII.GetBytes(target);

            try
            {
                byte[] buffer = new byte[4096];
                // Holds the last pattern.Length - 1 bytes of the previous read; an empty target
                // string would make this length negative and throw here.
                byte[] leftover = new byte[pattern.Length - 1];
                long bytesConsumed = 0;


                int bytesRead;
                while ((bytesRead = fs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // For a 4096-byte read and a 20-byte pattern this is 19 + 4096 bytes, so a
                    // match straddling the block boundary lies wholly inside it.
                    byte[] localBuffer = new byte[leftover.Length + bytesRead];

                    // Build the local buffer with what's left over from the previous iteration ...
                    Array.Copy(leftover, 0, localBuffer, 0, leftover.Length);

                    // ... followed by what was just read from the file
                    Array.Copy(buffer, 0, localBuffer, leftover.Length, bytesRead);

                    if (IndexOf(localBuffer, pattern) >= 0)
                    {
                        return true;
                    }

                    // Copy the tail end of this iteration to the start of the buffer, for next time around
                    var startIndex = Math.Max(0, bytesRead - (pattern.Length - 1));
                    // On a short read smaller than the leftover, only bytesRead bytes are copied
                    // and the rest is cleared below.
                    Array.Copy(buffer, startIndex, leftover, 0, bytesRead - startIndex);

                    // Zero out the tail end of the leftover buffer so as to not mess with what we're searching for
                    Array.Clear(leftover, bytesRead - startIndex, leftover.Length - (bytesRead - startIndex));

                    bytesConsumed += bytesRead;
                }
            }
            catch (Exception)
            {
                // Any read failure, including the empty-target case, is reported as "not found"
                // rather than thrown.
                return false;
            }

            // The stream is left positioned wherever reading stopped; the caller owns it and any
            // rewinding.
            return false;
        }

        /// <summary>
        /// Naive byte-by-byte search returning the first match offset, or -1; cost is source length
        /// times pattern length.
        /// </summary>
        private static int IndexOf(byte[] source, byte[] pattern)
        {
            if (pattern.Length > source.Length)
            {
                return -1;
            }

            for (int i = 0; i <= source.Length - pattern.Length; i++)
            {
                bool found = true;

                for (int j = 0; j < pattern.Length; j++)
                {
                    if (source[i + j] != pattern[j])
                    {
                        found = false;
                        break;
                    }
                }

                if (found)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
