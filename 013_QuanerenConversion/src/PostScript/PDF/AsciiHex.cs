/*
 * Decodes hexadecimal text into bytes, pairing digits high nibble first and accepting either
 * letter case. Characters that are not hex digits are skipped.
 */
using System.IO;
using System.Linq;

namespace Quaneren.Conversion.PostScript.PDF
{
    class AsciiHex
    {
        public byte[] Decode(string str)
        {
            MemoryStream stream = new MemoryStream();
            bool haveFirstChar = false;
            int firstDigit = 0;
            // Whitespace and other non-hex characters give IndexOf -1 and are filtered out, so "4
            // 1" decodes like "41".
            foreach (int i in str.Select(char.ToLower).Select(c => "0123456789abcdef".IndexOf(c)).Where(i => i >= 0))
            {
                if (haveFirstChar)
                {
                    stream.WriteByte((byte)(firstDigit * 16 + i));
                    haveFirstChar = false;
                }
                else
                {
                    firstDigit = i;
                    haveFirstChar = true;
                }
            }
            
            if (haveFirstChar)
            {
                // An odd trailing digit is padded with zero, so "A" decodes to 0xA0.
                stream.WriteByte((byte)(firstDigit * 16));
            }
            return stream.ToArray();
        }
    }
}
