using Quaneren.Conversion.PostScript.Procedures;
using System.Collections.Generic;

namespace Quaneren.Conversion.PostScript.Operators
{
    [BuiltInOperator("loop")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class LoopExecutionOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Only a PostScriptDefineProcedure exposes a command list to step through. Any other
            // procedure is removed from the stack and not run.
            PostScriptDefineProcedure compiledProc = postScriptContext.PopProcedure() as PostScriptDefineProcedure;
            if (null == compiledProc)
            {
                return; //this shouldn't happen, but if someone loops with a built in procedure we can't execute it externally
                //might be a valid way to do it, but we're not going to figure that out.
            }
            bool didExit;
            // Repeats until a command inside the body exits. A body that never exits keeps running
            // unless an exception escapes.
            do
            {
                didExit = ExecWithExitCheck(postScriptContext, compiledProc.Commands);
            } while (didExit);
        }

        private bool ExecWithExitCheck(PostScriptContext postScriptContext, List<Models.PostScriptObject> procedure)
        {
            for (int index = 0; index < procedure.Count; index++)
            {
                //it's not certian that the exit command works within a loop on recompiled code.
                Models.PostScriptObject cmd = procedure[index];
                postScriptContext.ExecuteWithExitCheck(cmd);
                if (postScriptContext.DidExit)
                {
                    // Returning false ends both this pass of the body and the enclosing loop.
                    return false;
                }
            }
            return true;
        }
    }
    [BuiltInOperator("repeat")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class RepeatOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The procedure is on top of the stack, so it is popped before the count. A count of
            // zero runs nothing.
            PostScriptProcedure proc = postScriptContext.PopProcedure();
            int count = postScriptContext.PopNonNegativeInteger();
            for (int index = 0; index < count; index++)
            {
                postScriptContext.Execute(proc);
                // Checking after every run lets an exit inside the body stop any remaining
                // repetitions.
                if (postScriptContext.DidExit)
                {
                    break;
                }
            }
        }
    }
}
