/*
 * Options for workspace library conflicts: return them, override them in one of two ways, or
 * compare each one manually.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public enum WorkspaceLibraryOption
    {
        ReturnConflicts,
        OverrideConflictsAndMaintainGroup,
        OverrideConflictsAndChangeGroup,
        ManuallyCompareEachConflict
    }
}
