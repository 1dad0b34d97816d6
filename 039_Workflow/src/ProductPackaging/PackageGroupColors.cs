/*
 * Turns a fixed list of six-digit RGB hex codes into WPF Colors that all share one caller-chosen
 * alpha value.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Workflow.ProductPackaging
{
    public static class PackageGroupColors
    {
        public static readonly string ColorCodes = "27AE61,FFFF78,297FB8,8D44AD,C1392B,5F70BA,F49C14,B2BDBF,7FCD31,BFFFFF,FF9D8F,F1A8FF,5BB1EA,005400,808B8D,FFCE46,5B127B,FF14A1,2D3E50,F5FFFF,005786,C26A00,579B00,000C1E,FFDAFF,5D0000,B1FF63,F36B5D,8DE3FF,007C2F,FFCFC1,002554,C3D4E6,8F0700,59E093,BF76DF,4E595B,8BFFC5,290049,D7FF95";

        /// <param name="alpha">In the range 0x00 to 0xFF</param>
        public static ReadOnlyCollection<Color> GetColorsWithAlpha(byte alpha)
        {
            // X2 pads the alpha to two hex digits, so alpha 0x80 with "27AE61" parses "#8027AE61"
            // as ARGB. Blank entries are skipped, and each call builds a new list.
            return ColorCodes.Split(',').Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => (Color)ColorConverter.ConvertFromString($"#{alpha:X2}{c}")).ToList().AsReadOnly();
        }
    }
}
