using System;

namespace Quaneren.Conversion.PostScript.Operators
{
	/// <summary>
	/// Marks an operator class as built into the interpreter: PostScriptContext finds every class
	/// carrying it by reflection and registers an instance in systemdict under Key.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	[System.Reflection.Obfuscation(Exclude = true)]
	public sealed class BuiltInOperatorAttribute : Attribute
	{
		/// <param name="key">The operator name in PostScript source.</param>
		/// <param name="undefinedResult">True for operators that only consume their operands
		/// (and push a fixed answer) instead of doing the real work.</param>
		public BuiltInOperatorAttribute(string key, bool undefinedResult = false)
		{
			Key = key;
			UndefinedResult = undefinedResult;
		}

		public string Key { get; }

		public bool UndefinedResult { get; }
	}
}
