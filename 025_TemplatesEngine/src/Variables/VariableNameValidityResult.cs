/*
 * Result of validating a variable name: Valid, or the rule it breaks.
 */
namespace Templates.Engine.Variables
{
    public enum VariableNameValidityResult
    {
        Valid,
        Empty,
        NumericFirstChar,
        InvalidCharacter,
        ReservedWord,
        NameExists
    }
}
