using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

namespace Quaneren.Core.Mathematics
{
	/// <summary>
	/// An nonnegative double-precision floating-point numeric value.
	/// </summary>
	[DataContract(Namespace = "http://quaneren.com/xml")]
	[Serializable]
	[SuppressMessage("ReSharper", "MissingXmlDoc")]
	[Obfuscation(Exclude = true)]
	public struct NonnegativeDouble : IFormattable
	{
		[DataMember(Name = "Value")]
		private double _value;

		/// <summary>
		/// Initializes a new instance of the <see cref="NonnegativeDouble"/> struct.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <exception cref="ArgumentException">Value cannot be negative.</exception>
		public NonnegativeDouble(double value, double zeroTolerance = 1e-5)
		{
			// Values within zeroTolerance of zero, negative ones included, are snapped to exactly
			// 0; only values further below zero throw.
			if (System.Math.Abs(value) < zeroTolerance)
			{
				value = 0;
			}
			else if (value < 0)
			{
				throw new ArgumentException("Value cannot be negative.");
			}
			_value = value;
		}

		/// <summary>
		/// Implements the operator double.
		/// </summary>
		/// <param name="d">The dfi.</param>
		/// <returns>The resulting double.</returns>
		public static implicit operator double(NonnegativeDouble d)
		{
			return d._value;
		}

		/// <summary>
		/// Performs an explicit conversion from <see cref="System.Double"/> to <see cref="NonnegativeDouble"/>.
		/// </summary>
		/// <param name="d">The d.</param>
		/// <returns>The result of the conversion.</returns>
		/// <exception cref="ArgumentException">Value cannot be negative.</exception>
		public static explicit operator NonnegativeDouble(double d)
		{
			// Uses the default tolerance of 1e-5, so -0.000001 converts to 0.
			return new NonnegativeDouble(d);
		}


		/// <summary>
		/// A default(NonnegativeDouble) is also 0, since the constructor is bypassed.
		/// </summary>
		public static NonnegativeDouble Zero { get; } = new NonnegativeDouble(0);

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return _value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts the numeric value of this instance to its equivalent string representation using the specified format and culture-specific format information.
		/// </summary>
		/// <param name="format">A numeric format string </param>
		/// <param name="formatProvider">An <see cref="T:System.IFormatProvider" /> that supplies culture-specific formatting information.</param>
		/// <returns>The string representation of the value of this instance as specified by <paramref name="format" /> and <paramref name="formatProvider" />.</returns>
		/// <exception cref="T:System.FormatException">
		/// <paramref name="format" /> is invalid.</exception>
		public string ToString(string format, IFormatProvider formatProvider)
		{
			return _value.ToString(format, formatProvider);
		}

		/// <summary>
		/// Converts the numeric value of this instance to its equivalent string representation using the specified format.
		/// </summary>
		/// <param name="format">A numeric format string</param>
		/// <returns>The string representation of the value of this instance as specified by <paramref name="format" />.</returns>
		/// <exception cref="T:System.FormatException">
		/// <paramref name="format" /> is invalid.</exception>
		public string ToString(string format)
		{
			return _value.ToString(format);
		}
	}
}
