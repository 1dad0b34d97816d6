/*
 * Implements readonly: pops an object, sets the IsReadOnly flag on that same instance and pushes
 * it back.
 */
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
	[BuiltInOperator("readonly")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class ReadOnlyOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			PostScriptObject ob = postScriptContext.Pop();
			ob.IsReadOnly = true;
			postScriptContext.Push(ob);
		}
	}
}
