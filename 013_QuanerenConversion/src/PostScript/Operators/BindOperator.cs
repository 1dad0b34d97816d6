/*
 * Implements bind: pops a procedure, unwraps it to its defined command list and replaces each
 * executable name that currently looks up to an Operator with that operator, recursing into nested
 * procedures. The same defined procedure, now changed in place, is pushed back instead of the
 * wrapper that was popped.
 */
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;

namespace Quaneren.Conversion.PostScript.Operators
{
	[BuiltInOperator("bind")]
	[System.Reflection.Obfuscation(Exclude = true)]
	public class BindOperator : Operator
	{
		private PostScriptDefineProcedure GetDefineProcedure(PostScriptProcedure procedure)
		{
			// Push wrappers may nest, so unwrapping repeats until the inner value is reached;
			// anything that is not a defined procedure raises a parse error.
			while (procedure is PostScriptPushProcedure)
			{
				procedure = ((PostScriptPushProcedure) procedure).Value;
			}
			var define = procedure as PostScriptDefineProcedure;
			if (!(procedure is PostScriptDefineProcedure))
			{
				throw new PostScriptParseException(string.Format("Expected defined procedure, Got {0}", procedure));
			}
			return define;
		}

		private void Bind(PostScriptContext postScriptContext, PostScriptDefineProcedure define)
		{
			var cmds = define.Commands;
			for (int i = 0; i < cmds.Count; i++)
			{
				var name = cmds[i] as PostScriptName;
				if (name != null)
				{
					if (name.IsExecutable)
					{
						var op = postScriptContext.Lookup(name.Value) as Operator;
						if (op != null)
						{
							// Names that resolve to something other than an operator, or to
							// nothing, and literal names stay as they are.
							cmds[i] = op;
						}
					}
				}
				else if (cmds[i] is PostScriptProcedure)
				{
					// Nested procedures are bound in place too, so one bind covers the whole tree.
					PostScriptDefineProcedure subDefine = GetDefineProcedure(cmds[i] as PostScriptProcedure);
					Bind(postScriptContext, subDefine);
				}
			}
			define.Commands = cmds;
		}

		public override void Execute(PostScriptContext postScriptContext)
		{
			var procedure = postScriptContext.PopProcedure();
			var define = GetDefineProcedure(procedure);
			Bind(postScriptContext, define);
			postScriptContext.Push(define);
		}
	}
}
