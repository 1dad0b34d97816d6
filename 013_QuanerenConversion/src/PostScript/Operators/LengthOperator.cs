/*
 * Implements length: pops one object and pushes its size as an integer, with the meaning of size
 * chosen by the object's type.
 */
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
	[BuiltInOperator("length")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class LengthOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			PostScriptObject ob = postScriptContext.Pop();
			// A null object counts as length 0 instead of being rejected.
			if (ob is PostScriptNull)
			{
				postScriptContext.Push(new PostScriptInteger(0));
			}
			else if (ob is PostScriptObjectArray)
			{
				var arr = ob as PostScriptObjectArray;
				postScriptContext.Push(new PostScriptInteger(arr.Length));
			}
			else if (ob is PostScriptDictionary)
			{
				var dict = ob as PostScriptDictionary;
				// A dictionary's length is the entry count of its List.
				postScriptContext.Push(new PostScriptInteger(dict.List.Count));
			}
			else if (ob is PostScriptString)
			{
				var str = ob as PostScriptString;
				postScriptContext.Push(new PostScriptInteger(str.Length));
			}
			else if (ob is PostScriptName)
			{
				var name = ob as PostScriptName;
				// A name's length is the character count of its text.
				postScriptContext.Push(new PostScriptInteger(name.Value.Length));
			}
			else
			{
				// Any other type, such as a number, raises a parse error and nothing is pushed
				// back.
				throw new PostScriptParseException(
					string.Format("Expected array|dict|string|name, Got \"{0}\"", ob));
			}
		}
	}
}
