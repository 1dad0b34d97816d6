using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
	[BuiltInOperator("rcheck")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class ReadCheckOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			PostScriptObject ob1 = postScriptContext.Pop();
			// Read-only objects can still be read, and executeonly and noaccess change nothing here.
			postScriptContext.Push(true);
		}
	}
}
