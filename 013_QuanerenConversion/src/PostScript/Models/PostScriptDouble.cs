/*
 * Wraps a double as a PostScript real: the type name is realtype, DoubleValue returns the stored
 * Value, and Copy builds a new instance holding the same value.
 */
namespace Quaneren.Conversion.PostScript.Models
{
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptDouble : PostScriptNumber
	{
		public PostScriptDouble(double d)
		{
			Value = d;
		}

		public override string GetPostScriptTypeName
		{
			get { return "realtype"; }
		}

		public override bool IsExecutable { get; set; }

		public override bool IsReadOnly { get; set; }

		public override PostScriptObject Copy()
		{
			return new PostScriptDouble(Value);
		}

		public override double DoubleValue
		{
			get { return Value; }
		}

		public double Value { get; set; }
	}
}
