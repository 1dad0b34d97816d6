/*
 * Implements stop, stopped, exit and quit. stop, exit and quit each throw their own exception type
 * to unwind execution. stopped runs the popped object and pushes true if it ends with a
 * PostScriptParseException, or false if it completes.
 */
using System;

namespace Quaneren.Conversion.PostScript.Operators
{
    [BuiltInOperator("stop")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class StopOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            throw new PsxmlStopException();
        }
    }

    [BuiltInOperator("stopped")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class PsStoppedOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            bool stopped = false;
            Models.PostScriptObject obj = postScriptContext.Pop();
            try
            {
                // Only PostScriptParseException and types derived from it are caught here; any
                // other exception leaves without pushing a result.
                postScriptContext.Execute(obj);
            }
            catch(PostScriptParseException ex)
            {
                // The error is logged and turned into a true result instead of being propagated.
                ImportLog.WriteLine("Stopped On Exception: " + ex.Message);
                stopped = true;
            }
            postScriptContext.Push(new Models.PostScriptBool(stopped));
        }
    }
    [BuiltInOperator("exit")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ExitOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            throw new PostScriptExitException();
        }
    }

    [BuiltInOperator("quit")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class QuitOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            throw new PsxmlQuitException();
        }
    }
}
