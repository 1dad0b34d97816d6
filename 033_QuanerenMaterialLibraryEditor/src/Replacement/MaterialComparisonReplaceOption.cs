namespace Quaneren.MaterialLibrary.Editor.Replacement
{
    /// <summary>
    /// Which group a kept workspace material goes to: the library material's (source) group or the
    /// destination group.
    /// </summary>
    public enum MaterialComparisonReplaceOption
    {
        None,
        Source,
        Destination
    }
}
