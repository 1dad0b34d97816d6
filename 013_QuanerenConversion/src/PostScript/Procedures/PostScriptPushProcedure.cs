/*
 * Two procedure kinds. A push procedure wraps another procedure and, when run, puts it on the
 * context's stack as data instead of running it. A define procedure holds a command list and runs
 * it through the context.
 */
using System.Collections.Generic;
using System.Reflection;
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Procedures
{
    [Obfuscation(Exclude = true)]
    public class PostScriptPushProcedure : PostScriptProcedure
    {
        public PostScriptPushProcedure(PostScriptProcedure procedure)
        {
            Value = procedure;
        }

        public override bool IsExecutable { get => false; set { } }
		public override bool IsReadOnly { get; set; }
        public PostScriptProcedure Value { get; private set; }

        /// <summary>
        /// The wrapped procedure is pushed unchanged, so it can be run later by whatever pops it.
        /// </summary>
        public override void Execute(PostScriptContext postScriptContext)
        {
            postScriptContext.Push(Value);
        }

        public override void Dump()
        {
            ImportLog.BeginDump();
            // The "/" is written before the wrapped procedure's own dump.
            ImportLog.Write("/");
            Value.Dump();
            ImportLog.EndDump();
        }
    }

    [Obfuscation(Exclude = true)]
    public class PostScriptDefineProcedure : PostScriptProcedure
    {
        public PostScriptDefineProcedure(List<PostScriptObject> commands)
        {
            Commands = commands;
        }

        public List<PostScriptObject> Commands { get; set; }

		/// <summary>
		/// Every command except the last runs directly through the context, and the last one is
		/// passed to PushExec. With three commands, indices 0 and 1 are executed and index 2 is
		/// pushed. An empty list does nothing.
		/// </summary>
		public override void Execute(PostScriptContext postScriptContext)
        {
			var code = 0;
			for (; code < Commands.Count - 1; code++)
			{
				var command = Commands[code];
				postScriptContext.Execute(command);
			}
            if (code < Commands.Count)
                postScriptContext.PushExec(Commands[code]);
		}
		public override bool IsReadOnly { get; set; }

		public override void Dump()
        {
            // Nothing is written when BeginDump(this) returns false. Commands are written inside
            // braces, separated by ", ".
            if (!ImportLog.BeginDump(this))
                return;

            int count = 0;
            ImportLog.Write("{");
            foreach (var command in Commands)
            {
                if (count++ > 0)
                    ImportLog.Write(", ");

				command.Dump();
            }
            ImportLog.Write("}");
            ImportLog.EndDump();
        }
    }
}
