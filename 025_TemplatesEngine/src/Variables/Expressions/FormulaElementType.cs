/*
 * Kinds of element a formula is made of, from numbers to unit casts.
 */
namespace Templates.Engine.Variables.Expressions
{
    public enum FormulaElementType
    {
        Number,
        Symbol,
        Variable,
        Function,
        OpenParenthesis,
        CloseParenthesis,
        Constant,
        Text,
        UnitCast
    }
}
