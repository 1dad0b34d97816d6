/*
 * Stack-manipulation operators built on a shared empty StackOperator base; the only one here is
 * pop, which discards the top operand.
 */
using Quaneren.Conversion.PostScript.Models;

namespace Quaneren.Conversion.PostScript.Operators
{
    #region StackOperator

    [System.Reflection.Obfuscation( Exclude = true )]
    public abstract class StackOperator : Operator
    {
        #region Constructors

        protected StackOperator()
        {
        }

        #endregion //Constructors
    }

    #endregion StackOperator

    #region PopOperator

    [BuiltInOperator( "pop" )]
    [System.Reflection.Obfuscation( Exclude = true )]
    public class PopOperator : StackOperator
    {
        public override void Execute( PostScriptContext postScriptContext )
        {
            // The returned object is ignored; behavior on an empty stack is decided by the
            // context's Pop.
            postScriptContext.Pop();
        }
    }

    #endregion PopOperator
}
