/*
 * Outcomes of checking a formula expression: Valid, or a failure kind covering empty input,
 * references, type mismatches, missing variables, syntax or non-finite results.
 */
namespace Templates.Engine.Variables.Expressions
{
   public enum ExpressionValidityResultType
   {
       Valid,
       Empty,
       RecursiveReference,
       CircularReference,
       VariableAndFunctionReturnTypeMismatch,
       VariableTypeMismatch,
       FunctionReturnAndArgumentTypeMismatch,
       FunctionArgumentAndVariableTypeMismatch,
       VariableNotFound,
       TextVariableFound,
       SyntaxError,
       NotFiniteResult,
       FunctionArgumentInvalidCast,
       VariableInvalidCast
   }
}
