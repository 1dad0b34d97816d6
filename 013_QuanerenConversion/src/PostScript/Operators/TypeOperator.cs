/*
 * Implements type and token. type pushes the popped object's type name as a name object. token
 * scans one object from a string with a PostScriptScanner and pushes the rest of the string, the
 * object and true. It pushes only false for a non-string operand, for a scan error, which is
 * logged, and when nothing was scanned.
 */
using System.IO;
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;

namespace Quaneren.Conversion.PostScript.Operators
{
	[BuiltInOperator("type")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class TypeOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			PostScriptObject obj1 = postScriptContext.Pop();
			postScriptContext.Push(new PostScriptName(obj1.GetPostScriptTypeName));
		}
	}

	[BuiltInOperator("token")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class TokenOperator : Operator
	{
		public override void Execute(PostScriptContext postScriptContext)
		{
			PostScriptObject obj1 = postScriptContext.Pop();
			if (obj1 is PostScriptString)
			{
				var str = ((PostScriptString) obj1).StringValue;
				var strRead = new StringReader(str);

				var scanner = new PostScriptScanner(postScriptContext, strRead);
				PostScriptObject nextPs = null;
				try
				{
					nextPs = scanner.GetNextObject();
				}
				catch (PostScriptParseException ex)
				{
					ImportLog.WriteLine(ex.Message);
				}

				if (nextPs == null)
				{
					postScriptContext.Push(false);
					return;
				}
				if (nextPs is PostScriptPushProcedure)
				{
					// A scanned procedure comes back inside a push wrapper; the inner value is
					// pushed so the result is the procedure object itself.
					nextPs = ((PostScriptPushProcedure) nextPs).Value;
				}

				// The reader has moved past what the scanner consumed, so ReadToEnd gives the
				// unread remainder as a new string.
				var strNew = strRead.ReadToEnd();
				postScriptContext.Push(new PostScriptString(strNew));
				postScriptContext.Push(nextPs);
				postScriptContext.Push(true);
			}
			else
			{
				postScriptContext.Push(false);
			}
		}
	}
}
