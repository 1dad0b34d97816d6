/*
 * Holds printer state. PrinterVersion parses strings of the form Major.Minor with an optional
 * trailing letter and orders them by major, then minor, then letter. PrinterInfo is a mutable bag
 * of health, ink, resolution, version and barcode support. PrinterTextInformation carries where
 * one printed image starts and ends and its size in inches, tagged with a Guid created per
 * instance.
 */
using System;
using Quaneren.Core.Geometry;

namespace Quaneren.Core.Plotting.Printing
{
    public readonly struct PrinterVersion
    {
        public readonly int Major;
        public readonly int Minor;
        /// <summary>
        /// Revision is '\0' when the string has no trailing letter, and is stored in lower case.
        /// </summary>
        public readonly char Revision;

        /// <summary>
        /// Parsing "0.0" yields a value equal to this one.
        /// </summary>
        public static readonly PrinterVersion NoVersion = new PrinterVersion(0, 0, '\0');

        internal PrinterVersion(int major, int minor, char revision)
        {
            Major = major;
            Minor = minor;
            Revision = revision;
        }

        /// <summary>
        /// Attempts to parse the string document version of the form Major.Minor[revision]
        /// where Major and Minor are integers and revision is a character.
        /// </summary>
        public static bool TryParse(string input, out PrinterVersion version)
        {
            // A null input throws here instead of returning false. "4.31k" and "4.31K" both parse
            // as 4, 31, 'k', while "4", "4.31.2" and "4." return false.
            var split = input.Split('.');
            if (split.Length != 2)
            {
                version = NoVersion;
                return false;
            }

            if (!int.TryParse(split[0], out var major))
            {
                version = NoVersion;
                return false;
            }

            var str = split[1];
            if (str.Length == 0)
            {
                version = NoVersion;
                return false;
            }

            string number;
            char revision;

            var last = str[str.Length - 1];
            // Only the last character may be a letter: "3ab" leaves "3a" for the minor part, which
            // fails to parse.
            if (char.IsLetter(last))
            {
                number = str.Substring(0, str.Length - 1);
                revision = char.ToLowerInvariant(last);
            }
            else
            {
                number = str;
                revision = '\0';
            }

            if (!int.TryParse(number, out var minor))
            {
                version = NoVersion;
                return false;
            }

            version = new PrinterVersion(major, minor, revision);
            return true;
        }

        /// <summary>
        /// Compares field by field, so 4.31 sorts below 4.31a because '\0' is lower than any
        /// letter, and 4.9 sorts below 4.31 because minors compare as numbers.
        /// </summary>
        private int Compare(PrinterVersion other)
        {
            if (this.Major > other.Major)
            {
                return 1;
            }

            if (this.Major < other.Major)
            {
                return -1;
            }
            
            if (this.Minor > other.Minor)
            {
                return 1;
            }

            if (this.Minor < other.Minor)
            {
                return -1;
            }

            if (this.Revision > other.Revision)
            {
                return 1;
            }

            if (this.Revision < other.Revision)
            {
                return -1;
            }

            return 0;
        }

        public static bool operator <(PrinterVersion a, PrinterVersion b)
        {
            return a.Compare(b) < 0;
        }

        public static bool operator >(PrinterVersion a, PrinterVersion b)
        {
            return a.Compare(b) > 0;
        }

        public static bool operator >=(PrinterVersion a, PrinterVersion b)
        {
            return a.Compare(b) >= 0;
        }

        public static bool operator <=(PrinterVersion a, PrinterVersion b)
        {
            return a.Compare(b) <= 0;
        }

        public static bool operator ==(PrinterVersion a, PrinterVersion b)
        {
            return a.Compare(b) == 0;
        }

        public static bool operator !=(PrinterVersion a, PrinterVersion b)
        {
            return a.Compare(b) != 0;
        }

        /// <summary>
        /// Checks the same three fields as Compare, so Equals and == agree.
        /// </summary>
        public bool Equals(PrinterVersion other)
        {
            return Major == other.Major && Minor == other.Minor && Revision == other.Revision;
        }

        public override bool Equals(object obj)
        {
            return obj is PrinterVersion version && Equals(version);
        }

        public override int GetHashCode()
        {
            // Overflow from the multiplications by 397 wraps instead of throwing.
            unchecked
            {
                var hashCode = Major;
                hashCode = (hashCode * 397) ^ Minor;
                hashCode = (hashCode * 397) ^ Revision.GetHashCode();
                return hashCode;
            }
        }
    }

    public class PrinterInfo
    {
        public bool PrinterHealthy = false;
        public InkStatusType InkStatus;
        public int InkLevel;
        /// <summary>
        /// Defaults to 600, matching PrintingUtilities.DefaultDpi.
        /// </summary>
        public int DPI = 600;

        public PrinterVersion Version = PrinterVersion.NoVersion;
        public bool BarCodeSupported;
    }

    public class PrinterTextInformation
    {
        /// <summary>
        /// Set once per instance; PrintedTextUtilities uses it as the key for the encoded image
        /// bands.
        /// </summary>
        public readonly Guid PrintingId = Guid.NewGuid();

        public Point2d StartPosition;
        public Point2d EndPosition;
        /// <summary>
        /// In inches: cropped pixels divided by 600.
        /// </summary>
        public double ImageWidth;
        public double ImageHeight;
    }
}
