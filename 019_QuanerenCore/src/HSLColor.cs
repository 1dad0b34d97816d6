using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using System.Windows.Media;

using Quaneren.Core.Serialization;
using Draw = System.Drawing;
using Media = System.Windows.Media;
using Winforms = System.Windows.Forms;
using Quaneren.Core.Mathematics;

namespace Quaneren.Core
{
    /// <summary>
    /// An HSL aware version of Color.
    /// </summary>
    [Serializable]
	[DataContract(Namespace = "http://quaneren.example/xml")]
	[Obfuscation(Exclude = true)]
	public sealed class HSLColor : ObservableObject, IFormattable, IEquatable<HSLColor>
	{
		#region defaults

		/// <summary>
		/// Hue is stored as a fraction of a full turn in [0, 1], not in degrees; FromArgb divides
		/// its degree result by 360 to match.
		/// </summary>
		public static readonly double		HueDefault			= 0.0;
        /// <summary>
        /// Each element maps a private field name to its XML name for a format version; the field
        /// name has to match the field declared below.
        /// </summary>
        public static readonly AtomicElement<Double> HueElement = new AtomicElement<Double> 
		    ("_hue", HueDefault,
			new AtomicVersion<Double>(1, 
			    HSLColorXmlConstants.V0001.Hue,
			    AtomicReader.ReadAsDouble,
				AtomicBuilder.BuildAsIs));

		public static readonly double		SaturationDefault	= 1.0;
        public static readonly AtomicElement<Double> SaturationElement = new AtomicElement<Double>
		    ("_saturation", SaturationDefault,
			new AtomicVersion<Double>(1, 
			    HSLColorXmlConstants.V0001.Saturation,
			    AtomicReader.ReadAsDouble,
				AtomicBuilder.BuildAsIs));

		public static readonly double		LightnessDefault	= 0.5;
        public static readonly AtomicElement<Double> LightnessElement = new AtomicElement<Double>
		    ("_lightness", LightnessDefault,
			new AtomicVersion<Double>(1, 
			    HSLColorXmlConstants.V0001.Lightness,
			    AtomicReader.ReadAsDouble,
				AtomicBuilder.BuildAsIs));

		public static readonly double		AlphaDefault		= 1.0;

		/// <summary>
		/// Alpha of a fully opaque colour, taken when a colour is given without alpha.
		/// </summary>
		public const double AlphaOpaque = 1.0;
        public static readonly AtomicElement<Double> AlphaElement = new AtomicElement<Double>
		    ("_alpha", AlphaDefault,
			new AtomicVersion<Double>(1, 
			    HSLColorXmlConstants.V0001.Alpha,
			    AtomicReader.ReadAsDouble,
				AtomicBuilder.BuildAsIs));

		#endregion

		/// <summary>
		/// The cached brush is rebuilt lazily after deserialization because it is not serialized.
		/// </summary>
		[NonSerialized]
		private Media.Brush _brush;

		[DataMember(Name = "Hue")]
		private readonly double _hue = HueDefault;

		[DataMember(Name = "Saturation")]
		private readonly double _saturation = SaturationDefault;

		[DataMember(Name = "Lightness")]
		private readonly double _lightness = LightnessDefault;

		[DataMember(Name = "Alpha")]
		private readonly double _alpha = AlphaDefault;


		/// <summary>
		/// Constructor setting everything to default values.
		/// </summary>
		public HSLColor()
		{
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="color">The color to copy.</param>
		public HSLColor(HSLColor color) : this(color.Hue, color.Saturation, color.Lightness, color.Alpha)
		{
		}

		/// <summary>
		/// Constructor using the HSLColor values as arguments.
		/// </summary>
		/// <param name="hue">The hue value between 0 and 1.</param>
		/// <param name="saturation">The saturation value between 0 and 1.</param>
		/// <param name="lightness">The lightness value between 0 and 1.</param>
		/// <param name="alpha">The alpha value between 0 and 1 (0=transparent, 1=opaque).</param>
		public HSLColor(double hue, double saturation, double lightness, double alpha = AlphaOpaque)
		{
			// Values are stored as given with no clamping, so out-of-range components pass
			// straight through to ConvertToColor, where the byte casts do not saturate.
			_hue = hue;
			_saturation = saturation;
			_lightness = lightness;
			_alpha = alpha;
		}

		/// <summary>
		/// Displays hsl and alpha values.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// This uses the current culture, so a comma decimal separator makes the output
			// ambiguous and not readable by TryParsePsxmlColor.
			return string.Format("{0},{1},{2},{3}", _hue, _saturation, _lightness, _alpha);
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			// A null format falls back to ToString().
			if (format == null)
				return ToString();

			return string.Format(format, _hue, _saturation, _lightness, _alpha);
		}

		public bool Equals(HSLColor color)
		{
			// Equality is exact on doubles, so colors from a conversion round trip can differ; use
			// the tolerance overload for those.
			return color != null && color.Hue == _hue && color.Saturation == _saturation && color.Lightness == _lightness && color.Alpha == _alpha;
		}

		public bool Equals(HSLColor color, double tolerance)
		{
			// The comparison is strict, so a tolerance of zero never matches, not even identical
			// colors.
			return color != null &&
				Math.Abs(color.Hue - _hue) < tolerance &&
				Math.Abs(color.Saturation - _saturation) < tolerance &&
				Math.Abs(color.Lightness - _lightness) < tolerance &&
				Math.Abs(color.Alpha - _alpha) < tolerance;
		}

		public override bool Equals(Object obj)
		{
			if (!(obj is HSLColor))
				return false;

			if (obj == this)
				return true;

			var color = (HSLColor)obj;

			// Two null-free instances with equal components are equal here, in step with the XOR
			// of the same four components in GetHashCode.
			return _hue == color.Hue && _saturation == color.Saturation && _lightness == color.Lightness && _alpha == color.Alpha;
		}

		public override int GetHashCode()
		{
			// XOR makes swapped component values collide, for example hue 0.5 with saturation 1
			// and hue 1 with saturation 0.5.
			return _hue.GetHashCode() ^ _saturation.GetHashCode() ^ _lightness.GetHashCode() ^ _alpha.GetHashCode();
		}

		public HSLColor Clone()
		{
			return new HSLColor(this);
		}

		public static HSLColor InverseColor(HSLColor originalColor)
		{
			// The mirrored hue is 1 - h; for h = 0.2 this gives 0.8.
			var hue = Math.Abs(1 - originalColor.Hue);

			// Mirroring leaves hues near red (0 or 1) and near cyan (0.5) almost unchanged, so
			// they are pushed to a visibly different hue instead.
			if (hue < 0.05 || hue > 0.95)
				hue = 0.5;
			else if (hue < 0.525 && hue > 0.475)
				hue = 0.25;


			return new HSLColor(hue, originalColor.Saturation, originalColor.Lightness, originalColor.Alpha);
		}

		/// <summary>
		/// Converts the color to a System.Windows.Media.Color.
		/// </summary>
		/// <param name="color">The color to be converted.</param>
		/// <returns></returns>
		public static Color ConvertToColor(HSLColor color)
		{
			// Null maps to fully transparent white, so callers never get an exception from a null
			// color.
			if (color == null)
				return Color.FromArgb(0, 255, 255, 255);

			// Zero lightness is black whatever the hue or saturation.
			if (color.Lightness == 0)
				return Color.FromArgb((byte)(255 * color.Alpha), 0, 0, 0);

			// With no saturation every channel equals the lightness, giving grey; lightness 0.5
			// gives 127 in each channel.
			if (color.Saturation == 0)
			{
				var red = (byte)(255.0 * color.Lightness);
				var green = (byte)(255.0 * color.Lightness);
				var blue = (byte)(255.0 * color.Lightness);

				return Color.FromArgb((byte)(255 * color.Alpha), red, green, blue);
			}

			double lower;
			double upper;

			// upper is the peak channel value; for L = 0.5 and S = 1 it is 1.0 and lower is 0.0.
			if (color.Lightness <= 0.5)
			{
				upper = color.Lightness * (1.0 + color.Saturation);
			}
			else
			{
				upper = color.Lightness + color.Saturation - color.Lightness * color.Saturation;
			}

			lower = 2.0 * color.Lightness - upper;

			// Red, green and blue sample the hue a third of a turn apart: red at h + 1/3, green at
			// h, blue at h - 1/3.
			var hues = new double[] { color.Hue + 0.33333333333333331, color.Hue, color.Hue - 0.33333333333333331 };
			var channels = new double[3];

			for (var i = 0; i < 3; i++)
			{
				// The wrap keeps each sample in [0, 1] and assumes hue itself lies in [0, 1].
				if (hues[i] < 0.0)
				{
					hues[i] += 1.0;
				}

				if (hues[i] > 1.0)
				{
					hues[i] -= 1.0;
				}

				// The four branches trace the hue ramp: rising over the first sixth, flat at upper
				// to one half, falling to two thirds, then flat at lower.
				if ((hues[i] * 6.0) < 1.0)
				{
					channels[i] = lower + ((upper - lower) * hues[i]) * 6.0;
				}
				else if ((hues[i] * 2.0) < 1.0)
				{
					channels[i] = upper;
				}
				else if ((hues[i] * 3.0) < 2.0)
				{
					channels[i] = lower + ((upper - lower) * (0.66666666666666663 - hues[i])) * 6.0;
				}
				else
				{
					channels[i] = lower;
				}
			}

			// The byte casts truncate rather than round, so 0.999 gives 254.
			return Color.FromArgb((Byte)(255.0 * color.Alpha), (byte)(255.0 * channels[0]), (byte)(255.0 * channels[1]), (byte)(255.0 * channels[2]));
		}

		/// <summary>
		/// Creates an HSLColor from a System.Windows.Media.Color.
		/// </summary>
		/// <param name="color">The color to convert.</param>
		/// <returns></returns>
		public static HSLColor FromMediaColor(Color color)
		{
			return FromArgb(color.A, color.R, color.G, color.B);
		}

		public Color MakeTranslucentColor()
		{
			var oldColor = Color;
			// The original alpha is replaced by a fixed alpha of 37 out of 255, roughly 15 percent
			// opacity.
			return Color.FromArgb(37, oldColor.R, oldColor.G, oldColor.B);
		}

		/// <summary>
		/// Creates an HSLColor from a standard web color syntax.
		/// </summary>
		/// <param name="webColor">String formated with style: "#RRGGBB". Example: #FFFFFF</param>
		/// <returns></returns>
		public static HSLColor FromWebColor(String webColor)
		{
			// Only the exact "#RRGGBB" form is accepted; anything else, including a form with
			// alpha, yields White. A null string throws.
			if (webColor.Length != 7 || webColor[0] != '#')
				return White;

			byte r, g, b;

			if (byte.TryParse(webColor.Substring(1, 2), NumberStyles.HexNumber, new NumberFormatInfo(), out r) &&
				byte.TryParse(webColor.Substring(3, 2), NumberStyles.HexNumber, new NumberFormatInfo(), out g) &&
				byte.TryParse(webColor.Substring(5, 2), NumberStyles.HexNumber, new NumberFormatInfo(), out b))
				return FromArgb(255, r, g, b);

			return White;
		}

		/// <summary>
		/// Constructor using standard ARGB values.
		/// </summary>
		/// <param name="a">The alpha value.</param>
		/// <param name="r">The red value.</param>
		/// <param name="g">The green value.</param>
		/// <param name="b">The blue value.</param>
		/// <returns></returns>
		public static HSLColor FromArgb(Byte a, Byte r, Byte g, Byte b)
		{
			// Opaque white is returned as the predefined constant.
			if (a == 255 && r == 255 && g == 255 && b == 255)
				return White;

			// Same thing for black.
			if (a == 255 && r == 0 && g == 0 && b == 0)
				return Black;

			// Components are scaled to [0, 1] before the standard RGB-to-HSL formulas are applied.
			var fR = Convert.ToDouble(r) / 255.0;
			var fG = Convert.ToDouble(g) / 255.0;
			var fB = Convert.ToDouble(b) / 255.0;
			var fA = Convert.ToDouble(a) / 255.0;

			var colorValues = new List<double>() { fR, fG, fB };
			var max = colorValues.Max();
			var min = colorValues.Min();

			var difference = max - min;
			var hue = 0.0;

			if (difference > 0.0)
			{
				// Red wins ties because it is tested first; for pure red, (G - B) / d is 0 and hue
				// is 0.
				if (max.Equals(fR))
				{
					// The C# remainder keeps the sign, so when blue exceeds green this is
					// negative; magenta (255,0,255) gives -60 degrees, which is wrapped to 300
					// degrees so the hue stays in [0, 1].
					hue = 60 * (((fG - fB) / difference) % 6.0);
					if (hue < 0)
						hue += 360.0;
				}
				else if (max.Equals(fG))
				{
					hue = 60 * (((fB - fR) / difference) + 2);
				}
				else if (max.Equals(fB))
				{
					hue = 60 * (((fR - fG) / difference) + 4);
				}
				hue /= 360.0;
			}

			var lightness = (max + min) / 2;

			var saturation = 0.0;
			if (difference.Equals(0.0))
			{
				saturation = 0.0;
			}
			else
			{
				// For pure red, d = 1 and L = 0.5, so S = 1 / (1 - 0) = 1.
				saturation = difference / (1 - Math.Abs(2 * lightness - 1));
			}

			return new HSLColor(hue, saturation, lightness, fA);
		}

		#region properties

        public double Hue => _hue;

        public double Saturation => _saturation;

        public double Lightness => _lightness;

        public double Alpha => _alpha;

        /// <summary>
        /// The conversion runs on every access; the result is not cached.
        /// </summary>
        public Media.Color Color => ConvertToColor(this);

        #endregion

		/// <summary>
		/// Most things want the Color
		/// </summary>
		public static implicit operator Media.Color(HSLColor color)
		{
			return color.Color;
		}

		public static implicit operator Media.Brush(HSLColor color)
		{
			// Each conversion creates a new brush, unlike the cached Brush property.
			return new SolidColorBrush(color.Color);
		}

		public static implicit operator HSLColor(Media.Color color)
		{
			return FromArgb(color.A, color.R, color.G, color.B);
		}

		#region operator overloads

		public static bool operator ==(HSLColor color1, HSLColor color2)
		{
			// The ReferenceEquals checks avoid recursing into this operator when testing for null.
			return (ReferenceEquals(color1, null) ? ReferenceEquals(color2, null) : color1.Equals(color2));
		}

		public static bool operator !=(HSLColor color1, HSLColor color2)
		{
			return !(color1 == color2);
		}

		public static HSLColor operator +(HSLColor color1, HSLColor color2)
		{
			// The arithmetic operators neither clamp nor wrap, so sums can leave [0, 1].
			return new HSLColor(color1.Hue + color2.Hue, color1.Saturation + color2.Saturation, color1.Lightness + color2.Lightness, color1.Alpha + color2.Alpha);
		}

		public static HSLColor operator -(HSLColor color1, HSLColor color2)
		{
			return new HSLColor(color1.Hue - color2.Hue, color1.Saturation - color2.Saturation, color1.Lightness - color2.Lightness, color1.Alpha - color2.Alpha);
		}

		public static HSLColor operator *(HSLColor color, double coefficient)
		{
			return new HSLColor(color.Hue * coefficient, color.Saturation * coefficient, color.Lightness * coefficient, color.Alpha * coefficient);
		}

		#endregion

		public static Draw.Color ToSystemDrawingColor(HSLColor color)
		{
			var mediaColor = ConvertToColor(color);

			var drawingColor = Draw.Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);

			return drawingColor;
		}

		/// <summary>
		/// Readability, please. For things like Psxml. 
		/// </summary>
		public static Boolean TryParsePsxmlColor(String str, out HSLColor color)
		{
			// The out value is Black on every failed path.
			color = Black;

			if (str == null)
				return false;

			if (str.Contains(","))
			{
				// The comma form takes four invariant-culture numbers, each in [0, 1].
				var strings = str.Split(',');

				if (strings.Length != 4)
					return false;

				Interval<double> interval = Interval<double>.Closed(0, 1);

				if (strings[0].TryParse(NumberFormatInfo.InvariantInfo, out var hue) &&
					interval.Contains(hue) &&
					strings[1].TryParse(NumberFormatInfo.InvariantInfo, out var saturation) &&
					interval.Contains(saturation) &&
					strings[2].TryParse(NumberFormatInfo.InvariantInfo, out var lightness) &&
					interval.Contains(lightness) &&
					strings[3].TryParse(NumberFormatInfo.InvariantInfo, out var alpha) &&
					interval.Contains(alpha))
				{
					// The parsed numbers are used directly as hue, saturation, lightness and alpha.
					color = new HSLColor(hue, saturation, lightness, alpha);

					return true;
				}
			}

			// If the comma form fails, the hex forms are still tried. Invalid hex digits here
			// return false.
			if (str.Length == 7 && str[0] == '#')
			{
				if (!byte.TryParse(str.Substring(1, 2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out var r) ||
					!byte.TryParse(str.Substring(3, 2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out var g) ||
					!byte.TryParse(str.Substring(5, 2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out var b))
					return false;

				color = FromArgb(255, r, g, b);

				return true;
			}
			else if (str.Length == 9 && str[0] == '#')
			{
				// The nine-character form reads the first byte as alpha: "#AARRGGBB".
				if (!byte.TryParse(str.Substring(1, 2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out var a) ||
					!byte.TryParse(str.Substring(3, 2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out var r) ||
					!byte.TryParse(str.Substring(5, 2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out var g) ||
					!byte.TryParse(str.Substring(7, 2), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out var b))
					return false;

				color = FromArgb(a, r, g, b);

				return true;
			}

			return false;
		}

		public string ToPsxmlString()
		{
			var color = ConvertToColor(this);
			// The output uses lower-case hex without alpha, matching the seven-character form read
			// by TryParsePsxmlColor.
			return $"#{color.R:x2}{color.G:x2}{color.B:x2}";
		}

		public string ToPsxmlStringWithAlpha()
		{
			var color = ConvertToColor(this);
			return $"#{color.A:x2}{color.R:x2}{color.G:x2}{color.B:x2}";
		}

		/// <summary>
		/// The brush is cached per instance, which holds because the fields are readonly.
		/// </summary>
		public Media.Brush Brush => _brush ?? (_brush = new SolidColorBrush(Color));

		/// <summary>
		/// Creates a copy of this <see cref="HSLColor"/> object that contains the original values except the ones
		/// specified by the parameters that will be set to the specified value (given). For each parameter that is
		/// not defined (null) the already exiting value will be kept as is.
		/// Note that the HSLColor class is mostly used for values, but it is an object class, and not a struct.
		/// So changing the values of an already created object is not possible. Instead, new HSLColor objects are
		/// created For each parameter that is not defined (null), and set as the value returned by the With
		/// method, while the original values will stay as is.
		/// </summary>
		/// <param name="hue">The Hue part or null.</param>
		/// <param name="saturation">The Saturation part or null.</param>
		/// <param name="lightness">The Lightness part or null.</param>
		/// <param name="alpha">The Alpha part or null.</param>
		/// <returns>A new HSLColor object that contains the original values of this object and the new ones
		/// specified using the parameters (if any).</returns>
		public HSLColor With(double? hue = null, double? saturation = null, double? lightness = null, double? alpha = null)
		{
			return new HSLColor(hue ?? _hue, saturation ?? _saturation, lightness ?? _lightness, alpha ?? _alpha);
		}

		/// <summary>
		/// Creates string representation of the RGB portion of <see cref="HSLColor"/>
		/// object in the form of 'RRGGBB'. The result does not include the alpha value.
		/// </summary>
		/// <returns>RGB portion of the <see cref="HSLColor"/>.</returns>
		public string ToRGBHexString()
		{
			// Upper-case hex here, unlike ToPsxmlString; Color is converted once for each channel.
			return $"{Color.R:X2}{Color.G:X2}{Color.B:X2}";
		}

		#region constants

		/// <summary>
		/// Defines a pure white color.
		/// </summary>
		public static readonly HSLColor White = new HSLColor(0.0, 1.0, 1.0, 1.0);

		/// <summary>
		/// Defines a pure black color.
		/// </summary>
		public static readonly HSLColor Black = new HSLColor(0.0, 1.0, 0.0, 1.0);

		/// <summary>
		/// Defines a default red color.
		/// </summary>
		public static readonly HSLColor Red = new HSLColor(0.0, 1.0, 0.5, 1.0);

		/// <summary>
		/// Defines a default transparent color.
		/// </summary>
		public static readonly HSLColor Transparent = new HSLColor(0.0, 1.0, 0.5, 0.0);

		/// <summary>
		/// Zero saturation with lightness 0.65 gives a mid grey of 165 in each channel.
		/// </summary>
		public static readonly HSLColor DefaultColor = new HSLColor(0, 0, 0.65, 1);

		#endregion

	}
}
