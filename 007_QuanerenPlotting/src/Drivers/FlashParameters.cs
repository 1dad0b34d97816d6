namespace Quaneren.Plotting.Drivers
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// A single flash machine parameter.
	/// </summary>
	internal struct FlashParameter
	{
		/// <summary>
		/// A regular expression pattern used to parse flash parameter
		/// text into a <see cref="FlashParameter"/>.
		/// <para/>
		/// Expected format is &lt;value&gt; &lt;position&gt; set_(integer|float)
		/// i.e.
		/// 1234 17 set_integer
		/// -1.2 12 set_float
		/// </summary>
		public const string ParsePattern = "^\r\n" +
			"                (?<val>-?\\d*(\\.\\d*)?)\r\n" +
			"            [ ]\r\n" +
			"                (?<id>\\d+)\r\n" +
			"            [ ]\r\n" +
			"                set_(?<type>integer|float)\r\n" +
			"            $";

		/// <summary>
		/// The position, i.e. id of this parameter.
		/// </summary>
		public readonly int Position;

		/// <summary>
		/// The type of the parameter.
		/// </summary>
		public readonly FlashParameterType Type;

		/// <summary>
		/// Boxed Int32 or Single, matching Type.
		/// </summary>
		public readonly ValueType Value;

		public FlashParameter(int position, FlashParameterType type, ValueType value)
		{
			Position = position;
			Type = type;
			Value = value;
		}

		public FlashParameter(String parameter)
		{
			// IgnorePatternWhitespace drops the layout spaces and line breaks in the pattern, so
			// each literal space is written as [ ]. Multiline lets ^ and $ match at line ends.
			var regex = new Regex(ParsePattern, RegexOptions.Multiline | RegexOptions.IgnorePatternWhitespace);
			var match = regex.Match(parameter);
			if (!match.Success)
			{
				throw new InvalidOperationException("Unable to match parameter.");
			}

			// The value group can also match an empty string, "-" or ".". Such input fails later
			// in GetValueType with FormatException, not with the InvalidOperationException above.
			this.Position = Int32.Parse(match.Groups["id"].Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
			// The match is case-insensitive, so "integer" maps to Integer.
			this.Type = (FlashParameterType)Enum.Parse(typeof(FlashParameterType), match.Groups["type"].Value, true);
			this.Value = GetValueType(match.Groups["val"].Value, this.Type);
		}

		public override string ToString()
		{
			// Invariant culture keeps '.' as the decimal separator, so exported lines parse back.
			// For example, Float -1.2 at position 12 writes "-1.2 12 set_float".
			return String.Format(CultureInfo.InvariantCulture, "{0} {1} set_{2}", Value, Position, GetTypeString(this.Type));
		}

		private static string GetTypeString(FlashParameterType type)
		{
			switch (type)
			{
				case FlashParameterType.Integer:
					return "integer";
				case FlashParameterType.Float:
					return "float";
				default:
					throw new InvalidOperationException("Underlying type was unknown");
			}
		}

		public static ValueType GetValueType(String inputString, FlashParameterType type)
		{
			switch (type)
			{
				case FlashParameterType.Integer:
					return Int32.Parse(inputString, NumberStyles.Integer, CultureInfo.InvariantCulture);
				case FlashParameterType.Float:
					return Single.Parse(inputString, NumberStyles.Float, CultureInfo.InvariantCulture);
				default:
					throw new InvalidOperationException("Underlying type was unknown");
			}
		}
	}

	/// <summary>
	/// Represents a list of flash machine parameters with the ability
	/// to import parameters directly from a flash plotter file.
	/// </summary>
	internal class FlashParameters : List<FlashParameter>
	{
		public FlashParameters(IEnumerable<FlashParameter> copy)
			: base(copy)
		{
			
		}

		/// <summary>
		/// Every line must match the pattern. A blank line throws here, whereas Parse skips blank
		/// lines.
		/// </summary>
		public static FlashParameters Import(string path)
		{
			var text = File.ReadAllLines(path);

			return new FlashParameters(from line in text select new FlashParameter(line));
		}

		public void Export(string path)
		{
			File.WriteAllLines(path, from parameter in this select parameter.ToString());
		}

		internal static FlashParameters Parse(string unparsedParams)
		{
			// Splitting on both '\r' and '\n' with RemoveEmptyEntries accepts CRLF, LF and CR line
			// endings and drops blank lines.
			return new FlashParameters(from line in unparsedParams.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries) select new FlashParameter(line));
		}
	}
}
