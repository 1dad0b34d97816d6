namespace Quaneren.MaterialLibrary.Editor
{
    /// <summary>
    /// Where a material search looks: the whole library or the selected group.
    /// </summary>
    public enum SearchGroup
    {
        All,
        Current
    }
}
