/*
 * Gathers the evaluator's shared vocabulary in one static class: operator characters, function and
 * constant names, unit suffixes and numeric tolerances. The name constants are grouped into public
 * arrays, and ReservedWords joins three of them into one list. Symbols and SymbolStrings are
 * parallel arrays. Each of the 19 positions holds a single-character operator and its written
 * form. For example, index 13 pairs '~' with "!=".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Templates.Engine
{
    /// <summary>
    /// Provides commonly used constants in the mathematical expression evaluation
    /// </summary>
    public static class Constants
    {
        public const long MeasuredLengthWaitTimeout = 5000;

        #region Double Constants

        /// <summary>
        /// Tolerance of 0.00001. The internal constraint tolerance below is 0.0005, which is 50
        /// times larger.
        /// </summary>
        public const double TinyTolerance = 1e-5;
        /// <summary>
        /// Internal, so it is visible only inside this assembly, unlike the public tolerance above.
        /// </summary>
        internal const double ConstraintConversionTolerance = 5e-4;

        /// <summary>
        /// Computed at compile time, because Math.PI is itself a constant.
        /// </summary>
        public const double TwoPi = 2 * Math.PI;
        public const double HalfPi = Math.PI / 2;

        #endregion Double Constants

        #region Character Constants

        public const char Plus = '+';
        public const char Minus = '-';
        public const char Mult = '*';
        public const char Divide = '/';
        public const char Modulo = '%';
        public const char Pow = '^';
        public const char GreaterThan = '>';
        public const char LessThan = '<';
        public const char Equal = '=';
        public const char OpenParen = '(';
        public const char CloseParen = ')';
        public const char Decimal = '.';
        /// <summary>
        /// Single-character form of "!=". The matching position in SymbolStrings holds "!=", while
        /// the plain '!' keeps its own slot as Not.
        /// </summary>
        public const char NotEqual = '~';
        /// <summary>
        /// The two-character operators "&gt;=" and "&lt;=" are each given one character here. Their
        /// written forms are the string constants below, at the same positions in SymbolStrings.
        /// </summary>
        public const char GreaterThanEqualTo = '»';//RightDoubleArrowHead;
        public const char LessThanEqualTo = '«';//LeftDoubleArrowHead;
        public const char Not = '!';
        public const char And = '&';
        public const char Or = '|';
        public const char Condition = ':';
        public const char Question = '?';
        public const String NotEqualStr = "!=";
        public const String GreaterThanEqualToStr = ">=";
        public const String LessThanEqualToStr = "<=";

        #endregion Character Constants

        #region Function Identifiers

        public const String Arad = "arad";
        public const String Atan = "atan";
        public const String Acos = "acos";
        public const String Asin = "asin";
        public const String Crad = "crad";
        public const String Fact = "fact";
        public const String Sqrt = "sqrt";
        public const String Iang = "iang";
        public const String IangD = "iangd";
        public const String SinD = "sind";
        public const String CosD = "cosd";
        public const String TanD = "tand";
        public const String AsinD = "asind";
        public const String AcosD = "acosd";
        public const String AtanD = "atand";
        public const String SecD = "secd";
        public const String CscD = "cscd";
        public const String CotD = "cotd";
        public const String Cosh = "cosh";
        public const String Sinh = "sinh";
        public const String Tanh = "tanh";
        public const String CoshD = "coshd";
        public const String SinhD = "sinhd";
        public const String TanhD = "tanhd";
        public const String Abs = "abs";
        public const String Cos = "cos";
        public const String Cot = "cot";
        public const String Csc = "csc";
        public const String Log = "log";
        public const String Sec = "sec";
        public const String Sin = "sin";
        public const String Sqr = "sqr";
        public const String Tan = "tan";
        public const String Ln = "ln";

        #endregion Function Identifiers

        #region Constant Identifiers

        public const String Tau = "tau";
        public const String Pi = "pi";
        public const String E = "e";

        #endregion Constant Identifiers

        #region Units of Measure

        public const String Inches = "in";
        public const String Feet = "ft";
        public const String Yards = "yd";
        public const String Meters = "mtr";
        public const String Centimeters = "cm";
        public const String Millimeters = "mm";
        public const String Degrees = "deg";
        public const String Radians = "rad";

        #endregion Units of Measure

        /// <summary>
        /// Builds a new list on every read, so each caller gets its own read-only wrapper. Entries
        /// come in order: the 34 function names, then the 3 constant names, then the 8 unit
        /// suffixes, giving 45 in all. Because the source arrays are non-readonly static fields,
        /// any change to them shows up on the next read.
        /// </summary>
        public static ReadOnlyCollection<String> ReservedWords
        {
            get
            {
                var reservedWords = new List<String>();

                reservedWords.AddRange(Functions);
                reservedWords.AddRange(ConstantValues);
                reservedWords.AddRange(UnitCasts);

                return reservedWords.AsReadOnly();
            }
        }

        public static Char[] Symbols = new[] { Plus, Minus, Mult, Divide, OpenParen, CloseParen, Pow, Modulo, GreaterThan, LessThan, Equal, GreaterThanEqualTo, LessThanEqualTo, NotEqual, Not, And, Or, Condition, Question };
        public static String[] SymbolStrings = new[] { Plus.ToString(), Minus.ToString(), Mult.ToString(), Divide.ToString(), OpenParen.ToString(), CloseParen.ToString(), Pow.ToString(), Modulo.ToString(), GreaterThan.ToString(), LessThan.ToString(), Equal.ToString(), GreaterThanEqualToStr, LessThanEqualToStr, "!=", Not.ToString(), And.ToString(), Or.ToString(), Condition.ToString(), Question.ToString() };
        public static String[] LengthCasts = new[] { Inches, Feet, Yards, Meters, Centimeters, Millimeters };
        public static String[] AngleCasts = new[] { Degrees, Radians };
        /// <summary>
        /// Holds the same six entries as LengthCasts followed by the two entries of AngleCasts. It
        /// is written out in full rather than built from those arrays, so editing one array does
        /// not update the other.
        /// </summary>
        public static String[] UnitCasts = new[] { Inches, Feet, Yards, Meters, Centimeters, Millimeters, Degrees, Radians };
        public static String[] ConstantValues = new[] { Tau, Pi, E };
        /// <summary>
        /// Names are ordered by length, longest first: five letters, then four, then three, then
        /// "ln". Every name therefore comes before any shorter name that is its prefix, such as
        /// "acosd" before "acos" and "sqrt" before "sqr". A scan that takes the first match in
        /// array order gets the longer name.
        /// </summary>
        public static String[] Functions = new[]
        {
            AcosD, AsinD, AtanD, CoshD, IangD, SinhD, TanhD, Arad, Atan, Acos, Asin, CosD, Cosh, CotD, Crad, CscD, Fact, Iang, SecD, SinD, Sinh, Sqrt, TanD, Tanh,
            Abs, Cos, Cot, Csc, Log, Sec, Sin, Sqr, Tan, Ln
        };
    }
}
