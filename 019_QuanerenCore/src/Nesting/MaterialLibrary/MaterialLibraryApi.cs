/*
 * Reads a block of text lines, finds the "Version:" property among them and compares the version
 * it carries with this library's own version. ValidateVersion keeps only the lines that contain
 * the separator and picks the first that starts with the header plus separator. It hands the text
 * after the separator to MaterialLibraryApiVersionResult together with Version. If there is no
 * such line, or it has no text after the separator, IncompatibleClient is returned instead.
 */
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public static class MaterialLibraryApi
    {
        /// <summary>
        /// The current version of the API.
        /// </summary>
        public static readonly string Version = "2";

        public static readonly string VersionHeader = "Version";

        public static readonly char PropertySeparator = ':';

        /// <summary>
        /// Joins the three parts, giving "Version:2" with the values above.
        /// </summary>
        public static string VersionProperty => VersionHeader + PropertySeparator + Version;


        public static MaterialLibraryApiVersionResult ValidateVersion(IEnumerable<string> lines)
        {
            var properties = lines.Where(s => s.Contains(PropertySeparator)).ToList();
            if (properties.Count == 0)
            {
                return MaterialLibraryApiVersionResult.IncompatibleClient;
            }

            var version1Line = properties.FirstOrDefault(s => s.StartsWith(VersionHeader + PropertySeparator));
            if (string.IsNullOrWhiteSpace(version1Line))
            {
                return MaterialLibraryApiVersionResult.IncompatibleClient;
            }

            var index = version1Line.IndexOf(PropertySeparator);
            // The length test rejects a line that ends at the separator, such as "Version:".
            if (index == -1 || index >= version1Line.Length - 1)
            {
                return MaterialLibraryApiVersionResult.IncompatibleClient;
            }

            // Takes everything after the first separator, so "Version:3" yields "3" and
            // "Version:3:x" yields "3:x".
            var version2 = version1Line.Substring(index + 1, version1Line.Length - index - 1);
            return new MaterialLibraryApiVersionResult(Version, version2);
        }
    }
}
