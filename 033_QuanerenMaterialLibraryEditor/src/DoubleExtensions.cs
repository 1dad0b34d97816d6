using System.Globalization;

namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// The multi-item contexts' double helpers: the value shown while the selected patterns differ,
    /// and parsing of the entered text.
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// Stands for "the selected items have different values".
        /// </summary>
        public const double NotSame = double.NaN;

        /// <summary>
        /// Parses text entered in the current culture.
        /// </summary>
        public static bool TryParse(string s, out double result)
        {
            return TryParse(s, NumberFormatInfo.CurrentInfo, out result);
        }

        public static bool TryParse(string s, NumberFormatInfo culture, out double result)
        {
            return Quaneren.Core.Mathematics.DoubleExtensions.TryParse(s, culture, out result);
        }
    }
}
