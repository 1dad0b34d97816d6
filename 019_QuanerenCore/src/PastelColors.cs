/*
 * Parses two fixed comma-separated lists of six-digit hex codes into WPF colors. The colors are
 * either opaque or carry a caller-given alpha written as two hex digits in front of the code.
 * Every getter parses the strings again and returns a new read-only list, so a caller that reads
 * them often should keep the result.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Quaneren.Core
{
    public static class PastelColors
    {
        public static readonly string DarkColorCodes = "16A086,27AE61,297FB8,8D44AD,2D3E50,808B8D,BEC3C7,C1392B,D25400,F49C14";
        public static readonly string LightColorCodes = "19BD9B,2FCC71,3598DC,9A59B5,34495E,95A5A5,ECF0F1,E84C3D,E77E23,F1C40F";
        
        public static ReadOnlyCollection<Color> DarkColors
        {
            get
            {
                return DarkColorCodes.Split(',').Where(c => !String.IsNullOrWhiteSpace(c)).Select(c => (Color)ColorConverter.ConvertFromString("#FF" + c)).ToList().AsReadOnly();
            }
        }

        public static ReadOnlyCollection<Color> LightColors
        {
            get
            {
                return LightColorCodes.Split(',').Where(c => !String.IsNullOrWhiteSpace(c)).Select(c => (Color)ColorConverter.ConvertFromString("#FF" + c)).ToList().AsReadOnly();
            }
        }

        public static ReadOnlyCollection<Color> GetLightColorsWithAlpha(byte alpha)
        {
            return LightColorCodes.Split(',').Where(c => !String.IsNullOrWhiteSpace(c)).Select(
                c => (Color)ColorConverter.ConvertFromString(String.Format("#{0:X2}{1}", alpha, c))).ToList().AsReadOnly();
        }

        public static ReadOnlyCollection<Color> GetDarkColorsWithAlpha(byte alpha)
        {
            return DarkColorCodes.Split(',').Where(c => !String.IsNullOrWhiteSpace(c)).Select(
                c => (Color)ColorConverter.ConvertFromString(String.Format("#{0:X2}{1}", alpha, c))).ToList().AsReadOnly();
        }

        /// <summary>
        /// Adds 30 to each channel and caps it at 255, so 240 becomes 255 and 100 becomes 130.
        /// Alpha is the given value, or the input color's own alpha when none is given.
        /// </summary>
        public static Color LightenColorWithAlpha(Color color, byte? alpha = null)
        {
            return Color.FromArgb(alpha ?? color.A,
                (byte)Math.Min(color.R + 30, 255),
                (byte)Math.Min(color.G + 30, 255),
                (byte)Math.Min(color.B + 30, 255));
        }
        
        /// <summary>
        /// Pairs the two lists by position, dark code first and then light, all joined by commas.
        /// Zip stops at the shorter list, so an unpaired code at the end of either list is dropped.
        /// </summary>
        public static string AllColorCodes
        {
            get { return DarkColorCodes.Split(',').Where(c => !String.IsNullOrWhiteSpace(c)).Zip(LightColorCodes.Split(','), (s1, s2) => s1 + "," + s2).Aggregate((s1, s2) => s1 + "," + s2); }
        }

        public static ReadOnlyCollection<Color> AllColors
        {
            // These codes are six digits with no alpha, which the converter reads as fully opaque.
            get { return AllColorCodes.Split(',').Select(c => (Color)ColorConverter.ConvertFromString("#" + c)).ToList().AsReadOnly(); }
        }
    }
}
