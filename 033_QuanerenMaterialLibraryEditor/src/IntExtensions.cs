using System.Globalization;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// The multi-item contexts' integer helpers: the value shown while the selected patterns differ,
    /// and parsing of the entered text.
    /// </summary>
    public static class IntExtensions
    {
        /// <summary>
        /// Stands for "the selected items have different values".
        /// </summary>
        public const int NotSame = int.MinValue;

        /// <summary>
        /// Parses a whole number entered in the current culture.
        /// </summary>
        public static bool TryParse(string s, out int result)
        {
            return int.TryParse(s, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out result);
        }
    }
}
