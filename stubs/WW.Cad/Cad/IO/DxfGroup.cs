// Stand-in for WW.Cad (no registry serves it): internal group code / value pair of an ASCII DXF file.
using System.Globalization;
using WW.Cad.Base;

namespace WW.Cad.IO
{
    /// <summary>
    /// One group: a group code and its value as text, with the line the code stands on.
    /// </summary>
    internal struct DxfGroup
    {
        public DxfGroup(int code, string value, int line)
        {
            Code = code;
            Value = value;
            Line = line;
        }

        public int Code { get; }

        public string Value { get; }

        public int Line { get; }

        public bool Is(int code, string value)
        {
            return Code == code && string.Equals(Value.Trim(), value, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The value as a string, with its escapes (^J, \U+XXXX) turned into characters.
        /// </summary>
        public string Text
        {
            get { return Util.DxfTextCodes.DecodeValue(Value); }
        }

        public double Double
        {
            get
            {
                if (!double.TryParse(Value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
                {
                    throw Invalid("a number");
                }

                return result;
            }
        }

        public int Int
        {
            get
            {
                string text = Value.Trim();
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
                {
                    return result;
                }

                // Some writers put integer groups as decimals ("1.0").
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) &&
                    d >= int.MinValue && d <= int.MaxValue && d == System.Math.Floor(d))
                {
                    return (int)d;
                }

                throw Invalid("an integer");
            }
        }

        public bool Bool
        {
            get { return Int != 0; }
        }

        /// <summary>
        /// X for codes 10 to 19 (and 210), Y for 20 to 29 (220), Z for 30 to 39 (230): 0, 1 or 2.
        /// </summary>
        public int Axis
        {
            get { return (Code % 200) / 10 - 1; }
        }

        private DxfException Invalid(string what)
        {
            return new DxfException(string.Format(CultureInfo.InvariantCulture,
                "Line {0}: group {1} must hold {2}, not '{3}'.", Line + 1, Code, what, Value));
        }

        /// <summary>
        /// Whether the code is one the DXF format defines.
        /// </summary>
        public static bool IsValidCode(int code)
        {
            return code >= -5 && code <= 481 || code == 999 || code >= 1000 && code <= 1071;
        }
    }
}
