namespace Templates.Engine.Variables.Expressions
{
    /// <summary>
    /// Represents the result of an operation that attempts to verify
    /// whether an expression is valid or invalid.
    /// </summary>
    public class ExpressionValidityResult
    {

        /// <summary>
        /// Architectural arguments passed to the callback. This property will be <c>null</c> if <see cref="Type"/>
        /// is <see cref="ExpressionValidityResultType.OK"/>.
        /// </summary>
        public object[] Args { get; }

        /// <summary>
        /// The type of current result.
        /// </summary>
        public ExpressionValidityResultType Type { get; }

        /// <summary>
        /// Creates a new instance of this type.
        /// </summary>
        /// <param name="type">The type of expression mismatch that caused this callback to be triggered.</param>
        /// <param name="resultArgs">Architectural arguments requested by the callback (see the callback process in the documentation for more info).</param>
        public ExpressionValidityResult(ExpressionValidityResultType type, params object[] resultArgs)
        {
            Type = type;
            Args = resultArgs;
        }

        /// <summary>
        /// Returns <c>true</c> for any values in <see cref="ExpressionValidityResultType"/> that represent type conflicts.
        /// </summary>
        public bool HasTypeConflict()
        {
            // Only mismatch results count as conflicts. Other failure kinds do not put a variable
            // into FindVariableTypeConflicts.
            return Type == ExpressionValidityResultType.VariableTypeMismatch
            || Type == ExpressionValidityResultType.FunctionArgumentAndVariableTypeMismatch
            || Type == ExpressionValidityResultType.FunctionReturnAndArgumentTypeMismatch
            || Type == ExpressionValidityResultType.VariableAndFunctionReturnTypeMismatch;
        }
    }
}
