namespace Quaneren.Core.Nesting
{
    public enum ObstructionCondition
    {
        Nestle, // Only if nestle (skip obstructed patterns)
        Always // No Matter what (confined pieces can be nested over defects)
    }

    /// <summary>
    /// Shares a file with ObstructionCondition. MaterialFlaw is 0, the default value.
    /// </summary>
    public enum ObstructionType
    {
        MaterialFlaw,
        ExistingCopy,
        NestPerimeter
    }
}
