using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
	[BuiltInOperator("rcheck")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class ReadCheckOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			// The operand is consumed, and only its IsReadOnly flag is left on the stack.
			PostScriptObject ob1 = postScriptContext.Pop();
			postScriptContext.Push(ob1.IsReadOnly);
		}
	}
}
