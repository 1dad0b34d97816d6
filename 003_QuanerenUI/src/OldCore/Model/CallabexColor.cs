/*
 * Holds an opaque RGB colour as three bytes and converts it to and from the "#rrggbb" text form.
 * Equality and hashing compare only the three channels, and TryParse accepts what ToString writes.
 */
using System;
using System.Globalization;

namespace Quaneren.Core
{
    /// <summary>An RGB colour as PSXML writes it: "#rrggbb".</summary>
    [Serializable]
    public struct CallabexColor
    {
        private readonly byte _r;
        private readonly byte _g;
        private readonly byte _b;

        public static readonly CallabexColor White = new CallabexColor(255, 255, 255);

        public CallabexColor(int r, int g, int b)
        {
            _r = (byte)r;
            _g = (byte)g;
            _b = (byte)b;
        }

        /// <summary>Always opaque.</summary>
        public byte A
        {
            get { return 255; }
        }

        public byte R
        {
            get { return _r; }
        }

        public byte G
        {
            get { return _g; }
        }

        public byte B
        {
            get { return _b; }
        }

        public static bool operator ==(CallabexColor a, CallabexColor b)
        {
            return a._r == b._r && a._g == b._g && a._b == b._b;
        }

        public static bool operator !=(CallabexColor a, CallabexColor b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is CallabexColor && this == (CallabexColor)obj;
        }

        public override int GetHashCode()
        {
            // Packs the channels into 24 bits, so different colours never share a hash; for
            // example (255, 128, 0) gives 0xFF8000.
            return (_r << 16) | (_g << 8) | _b;
        }

        public override string ToString()
        {
            // Writes two lower-case hex digits per channel, for example "#ff8000"; the invariant
            // culture keeps this form fixed.
            return string.Format(CultureInfo.InvariantCulture, "#{0:x2}{1:x2}{2:x2}", _r, _g, _b);
        }

        public static bool TryParse(string str, out CallabexColor color)
        {
            // On any failure color keeps this default value and false is returned.
            color = new CallabexColor();
            if (str == null)
                return false;
            str = str.Trim();
            // Whitespace around the text is ignored, but exactly six hex digits must follow '#',
            // so "#fff" fails.
            if (str.Length != 7 || str[0] != '#')
                return false;
            int rgb;
            if (!int.TryParse(str.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                return false;
            // Unpacks the number one channel at a time: "#ff8000" gives 0xFF8000, so r = 255, g =
            // 128, b = 0.
            color = new CallabexColor((rgb >> 16) & 0xff, (rgb >> 8) & 0xff, rgb & 0xff);
            return true;
        }
    }
}
