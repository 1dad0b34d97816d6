/*
 * Wraps an int as a PostScript number whose equality and hash both go through DoubleValue, so it
 * compares equal to any number of the same value.
 */
using System.Globalization;

namespace Quaneren.Conversion.PostScript.Models
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptInteger : PostScriptNumber
	{
		public PostScriptInteger(int i)
		{
			Value = i;
		}

		public override string GetPostScriptTypeName
		{
			get { return "integertype"; }
		}

		public override bool IsExecutable { get; set; }

		public override bool IsReadOnly { get; set; }

		public override PostScriptObject Copy()
		{
			return new PostScriptInteger(Value);
		}

		/// <summary>
		/// Every int converts exactly to double, so 7 gives 7.0 with no rounding.
		/// </summary>
		public override double DoubleValue
		{
			get { return Value; }
		}

		public int Value { get; set; }

		public override string ToString()
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Numbers are equal by value, so 1 and 1.0 are equal as in PostScript.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is PostScriptNumber number && number.DoubleValue == DoubleValue;
		}

		public override int GetHashCode()
		{
			// Hashing the same double that Equals compares keeps equal values hashing alike.
			return DoubleValue.GetHashCode();
		}
	}
}
