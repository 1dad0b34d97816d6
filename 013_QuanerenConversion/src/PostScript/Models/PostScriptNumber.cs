/*
 * Base for numeric PostScript objects, with factories that pick an integer or real form and a
 * parser for token text. Parse tries the radix form, then signed integers, then reals, and returns
 * null when none fits. Radix digits are turned into a long by GetRadixNumber, and ToString prints
 * with the invariant culture so the decimal point does not depend on locale.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Quaneren.Conversion.PostScript.Models
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public abstract class PostScriptNumber : PostScriptObject
	{
		const string StrRadix = "0123456789abcdefghijklmnopqrstuvwxyz";


		public abstract double DoubleValue { get; }

		public override string ToString()
		{
			return DoubleValue.ToString(CultureInfo.InvariantCulture);
		}

		public override void Dump()
		{
			ImportLog.Write(ToString());
		}

		public static PostScriptNumber FromValue(double d)
		{
			// A whole value within int range becomes an integer: 3.0 gives PostScriptInteger 3,
			// while 3.5 or 3e10 gives a PostScriptDouble.
			if (Math.Abs(Math.Floor(d) - d) < 1E-12 && Math.Abs(d) < 2147483647)
			{
				return new PostScriptInteger((int) d);
			}
			return new PostScriptDouble(d);
		}

		public static PostScriptNumber FromValue(int d)
		{
			return new PostScriptInteger(d);
		}

		public static PostScriptNumber Parse(string str)
		{
			// This method parses any PostScript number.

			double d = 0;

			//		[PostScript - Integer
			//		Radix#Integer (from 2-36)
			var regexRadix = new Regex(@"^(?<b>\d?\d)#(?<v>\w+)$");
			// Radix form is base, hash, digits: 16#ff gives b 16 and v "ff", which GetRadixNumber
			// turns into 255, pushed as an integer.
			var m = regexRadix.Match(str);
			if (m.Success)
			{
				int b = int.Parse(m.Groups["b"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
				var v = m.Groups["v"].Value;

				long iV;
				GetRadixNumber(b, v, out iV);
				// Values above int.MaxValue become a real so the cast to int cannot wrap.
				return iV > int.MaxValue ? new PostScriptDouble(iV) : new PostScriptInteger((int)iV);
			}

			//		[PostScript - Integer
			//		[+|-]Integer]
			var regexInt = new Regex(@"^(?<v>(\+|-)?(\d+))$");
			m = regexInt.Match(str);
			int iInt;
			// A digit string too large for int fails TryParse and falls through to the real
			// pattern, so 9999999999 comes back as a PostScriptDouble.
			if (m.Success && int.TryParse(m.Groups["v"].Value,
				NumberStyles.Integer, CultureInfo.InvariantCulture, out iInt))
			{
				return new PostScriptInteger(iInt);
			}

			//		[PostScript - Real
			//		[+|-][Num].[Num]
			//		[+|-][Int] exponent [+|-][Num]
			var regexDouble = new Regex(@"^(\+|\-)?(\d)*(\.(\d)*)?((e|E)(\+|\-)?(\d)+)?$");
			// The pattern accepts forms like -.5, 2. and 1e3; a match that double.Parse still
			// rejects, such as a lone ".", is caught and ends in null.
			m = regexDouble.Match(str);
			if (m.Success)
			{
				try
				{
					d = double.Parse(str, NumberStyles.Float, CultureInfo.InvariantCulture);
					return new PostScriptDouble(d);
				}
				catch (FormatException)
				{
				}
			}

			return null;
		}

		/// <summary>
		/// Lower-cases the text and accepts only the first b symbols of StrRadix as digits. Each
		/// character multiplies the running value by b and adds its digit index, so base 2 "101"
		/// goes 1, 2, 5. Returns false for a base outside 2 to 36 or a character that is not a
		/// digit of that base.
		/// </summary>
		public static bool GetRadixNumber(int b, string str, out long val)
		{
			val = 0;
			if ((b < 2) || (b > 36))
			{
				return false;
			}
			str = str.ToLower();
			var strAdj = StrRadix.Substring(0, b);
			foreach (var c in str)
			{
				val = val*b;
				var iDig = strAdj.IndexOf(c);
				if (iDig < 0)
				{
					return false;
				}
				val += iDig;
			}
			return true;
		}
	}
}
