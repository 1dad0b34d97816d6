/*
 * Wraps a double that must be above zero. The constructor and the implicit conversion from double
 * both throw ArgumentException for 0 or less, so a plain value such as 5.0 / 1000 can be passed
 * wherever one is expected.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Mathematics
{
	/// <summary>
	/// A positive double-precision floating-point numeric value.
	/// </summary>
	[DataContract(Namespace = "http://quaneren.com/xml")]
	[Serializable]
	[Obfuscation(Exclude = true)]
	public struct PositiveDouble : IFormattable{
		[DataMember(Name="Value")]
		private double _value;

		public PositiveDouble(double value)
		{
			if (value <= 0)
				throw new ArgumentException("Value must be greater than zero.");
			_value=value;
		}

		public static implicit operator double(PositiveDouble d)
		{
			return d._value;
		}

		public static implicit operator PositiveDouble(double d)
		{
			if (d <= 0)
				throw new ArgumentException("Value must be greater than zero.");
			return new PositiveDouble(d);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// The invariant culture always prints a dot as decimal separator; the format overloads
			// use the provider they receive or the current culture.
			return _value.ToString(CultureInfo.InvariantCulture);
		}

		public string ToString(string format, IFormatProvider formatProvider)
		{
			return _value.ToString(format, formatProvider);
		}

		public string ToString(string format)
		{
			return _value.ToString(format);
		}

		public string ToString(IFormatProvider formatProvider)
		{
			return _value.ToString(formatProvider);
		}
	}
}
