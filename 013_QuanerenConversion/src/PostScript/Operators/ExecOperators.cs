/*
 * Implements exec, execstack and xcheck against the PostScriptContext. exec hands an object to the
 * execution stack. execstack copies that stack into an array taken from the operand stack. xcheck
 * reports an object's executable flag as a boolean.
 */
using Quaneren.Conversion.PostScript.Models;
using Quaneren.Conversion.PostScript.Procedures;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.Conversion.PostScript.Operators
{
    [BuiltInOperator("exec")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ExecuteOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            PostScriptObject obj = postScriptContext.Pop();
            // A name that is not executable is pushed back unchanged instead of being executed;
            // any other object goes on the execution stack.
            if (obj is PostScriptName && !(obj as PostScriptName).IsExecutable)
            {
                postScriptContext.Push(obj);
            }
            else
            {
                postScriptContext.PushExec(obj);
            }
        }
    }
    [BuiltInOperator("execstack")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class ExecuteStackOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            List<PostScriptObject> stack = postScriptContext.ExecutionStackArray;
            // The result is built from the popped array, starting at index 0 and holding
            // stack.Count elements, and it is filled in ExecutionStackArray order.
            PostScriptSubArray target = new PostScriptSubArray(postScriptContext.PopArray(), 0, stack.Count);
            for(int i = 0; i < stack.Count; i++)
            {
                target[i] = stack[i];
            }
            postScriptContext.Push(target);
        }
    }
    [BuiltInOperator("xcheck")]
    [System.Reflection.Obfuscation(Exclude = true)]
    public class CheckExecutabilityOperator : Operator
    {
        public override void Execute(PostScriptContext postScriptContext)
        {
            PostScriptObject obj = postScriptContext.Pop();
            postScriptContext.Push(new PostScriptBool(obj.IsExecutable));
        }
    }
}
