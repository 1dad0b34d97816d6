namespace Quaneren.MaterialLibrary.Editor.Replacement
{
    /// <summary>
    /// How materials that already exist in the library are resolved when workspace materials are
    /// added.
    /// </summary>
    public enum ResolveLibraryConflictOption
    {
        OverrideAndMaintainGroup,
        OverrideAndChangeGroup,
        ManuallyCompare
    }
}
