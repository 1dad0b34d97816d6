 /*
  * Reasons a variable can be removed, from invalid names to missing tools.
  */
 namespace Templates.Engine.Variables
{
    public enum VariableRemovedReason
    {
        InvalidName,
        TypeConflict,
        NoPatternElementToMeasure,
        AffectedByRemovedVariable,
        NoTextElement,
        NoTool
    }
}
