using System.Globalization;

namespace Quaneren.Conversion.PostScript.Models
{
	/// <summary>
	/// A PostScript name. Text given with a leading slash ("/moveto") makes a literal name, which
	/// executes by pushing itself; text without one makes an executable name, which executes by
	/// looking its value up on the dictionary stack. Value never holds the slash.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	public class PostScriptName : PostScriptObject
	{
		public PostScriptName(string name)
		{
			if (name.StartsWith("/", System.StringComparison.Ordinal))
			{
				Value = name.Substring(1);
				IsExecutable = false;
			}
			else
			{
				Value = name;
				IsExecutable = true;
			}
		}

		public string Value { get; }

		public override string GetPostScriptTypeName
		{
			get { return "nametype"; }
		}

		public override bool IsExecutable { get; set; }

		public override bool IsReadOnly { get; set; }

		/// <summary>
		/// A found value that is executable (operator, procedure, executable name or file) is run;
		/// any other value is pushed. An unknown executable name is an error.
		/// </summary>
		public override void Execute(PostScriptContext postScriptContext)
		{
			if (!IsExecutable)
			{
				postScriptContext.Push(this);
				return;
			}

			PostScriptObject value = postScriptContext.Lookup(Value);
			if (value == null)
				throw new PostScriptParseException(string.Format(CultureInfo.InvariantCulture, "undefined: {0}", Value), "undefined");

			if (value.IsExecutable)
				postScriptContext.PushExec(value);
			else
				postScriptContext.Push(value);
		}

		public override PostScriptObject Copy()
		{
			return new PostScriptName(IsExecutable ? Value : "/" + Value);
		}

		public override string ToString()
		{
			return IsExecutable ? Value : "/" + Value;
		}

		public override void Dump()
		{
			ImportLog.Write(ToString());
		}
	}
}
