/*
 * Implements the PostScript control operators cvx, if, ifelse and for against the shared
 * PostScriptContext. Each Execute pops its operands in reverse of the order they were written, so
 * the last-written operand comes off first. if and ifelse hand the chosen procedure to PushExec,
 * while for runs its procedure directly through Execute once per step and stops early when DidExit
 * is set.
 */
using System;
using System.Globalization;
using System.Reflection;
using Quaneren.Conversion.PostScript.Procedures;

namespace Quaneren.Conversion.PostScript.Operators
{
    [BuiltInOperator("cvx")]
    public class ConvertToExecutableOperator : Operator
    {
        /// <summary>
        /// Converts the top operand to its executable form and pushes it back. Arrays become a
        /// PostScriptDefineProcedure over the same Objects, and a PostScriptPushProcedure is
        /// unwrapped to its Value. Strings and files get IsExecutable set on the popped object, and
        /// names are rebuilt from their Value. Any other type is pushed back unchanged.
        /// </summary>
        public override void Execute(PostScriptContext postScriptContext)
        {
            var postScriptObject = postScriptContext.Pop();
            if (postScriptObject is Models.PostScriptObjectArray) 
                postScriptObject = new PostScriptDefineProcedure((postScriptObject as Models.PostScriptObjectArray).Objects);
            else if (postScriptObject is PostScriptPushProcedure)
                postScriptObject = (postScriptObject as PostScriptPushProcedure).Value;
            else if (postScriptObject is Models.PostScriptString)
                postScriptObject.IsExecutable = true;
            else if (postScriptObject is Models.PostScriptName) 
                postScriptObject = new Models.PostScriptName((postScriptObject as Models.PostScriptName).Value);
            else if (postScriptObject is Models.PostScriptFile)
                (postScriptObject as Models.PostScriptFile).IsExecutable = true;
            postScriptContext.Push(postScriptObject);
        }
    }
    
    [BuiltInOperator("if")]
    [Obfuscation(Exclude = true)]
    public class IfOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The procedure is on top and the boolean below it, as in "b {proc} if"; a false
            // predicate consumes both operands and runs nothing.
            var procedure = postScriptContext.PopProcedure();
            var predicate = postScriptContext.PopBoolean();
            if (predicate)
                postScriptContext.PushExec(procedure);
        }
    }
    
    [BuiltInOperator("ifelse")]
    [Obfuscation(Exclude = true)]
    public class IfElseOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // The else-procedure sits on top, so it is popped first; for "true {A} {B} ifelse"
            // procedure1 is {A} and is the one scheduled.
            var procedure2 = postScriptContext.PopProcedure();
            var procedure1 = postScriptContext.PopProcedure();
            var predicate = postScriptContext.PopBoolean();
            postScriptContext.PushExec(predicate ? procedure1 : procedure2);
        }
    }

    [BuiltInOperator("for")]
    [Obfuscation(Exclude = true)]
    public class ForOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            // Operands come off as proc, limit, increment, first; "1 1 3 {..} for" gives first 1,
            // increment 1 and limit 3.
            var procedure = postScriptContext.PopProcedure();
            var limit = postScriptContext.PopDouble();
            var increment = postScriptContext.PopDouble();
            var first = postScriptContext.PopDouble();

            // Test for infinite loop.
            if (limit != first && Math.Sign(increment) == 0)
            {
                // Reached when the loop could never meet its limit: a zero increment with different
                // first and limit lands here because its sign is 0. An increment pointing away from
                // the limit simply runs zero times below.
                if (increment < 0)
                {
                    throw new PostScriptParseException(
                        string.Format(CultureInfo.InvariantCulture, @"""for (double d = {0}; d >= {1}; d += {2})"" will not finish!",
                            first, limit, increment));
                }
                else
                {
                    throw new PostScriptParseException(
                        string.Format(CultureInfo.InvariantCulture, @"""for (double d = {0}; d <= {1}; d += {2})"" will not finish!",
                            first, limit, increment));
                }
            }
            
            // Negative increments count down while the control value stays at or above the limit;
            // otherwise the loop counts up while it stays at or below the limit. So "3 -1 1"
            // yields 3, 2, 1 and "1 1 3" yields 1, 2, 3, and a range already past its limit runs
            // zero times.
            if (increment < 0)
                for (var i = first; i >= limit; i += increment)
                {
                    // The control value is pushed as a double before each call, so the procedure
                    // must consume it. DidExit is checked after each call so that an exit inside
                    // the body ends the loop.
                    postScriptContext.Push(i);
                    postScriptContext.Execute(procedure);
                    if (postScriptContext.DidExit) break;
                }
            else
                for (var i = first; i <= limit; i += increment)
                {
                    postScriptContext.Push(i);
                    postScriptContext.Execute(procedure);
                    if (postScriptContext.DidExit) break;
                }
        }
    }
}
