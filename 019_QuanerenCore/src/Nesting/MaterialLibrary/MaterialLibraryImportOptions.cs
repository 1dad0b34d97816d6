/*
 * Choices when importing into the material library: override in place, override and move, clone
 * with a new id, or skip. Each Description is text prefixed with MLImport.
 */
using System.ComponentModel;

namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public enum MaterialLibraryImportOptions
    {
        [Description("MLImportOverrideInCurrentGroup")]
        OverrideInCurrentGroup,
        [Description("MLImportOverrideAndMoveToDestinationGroup")]
        OverrideAndMoveToDestinationGroup,
        [Description("MLImportCloneToDestinationGroupWithNewId")]
        CloneToDestinationGroupWithNewId,
        [Description("MLImportSkip")]
        Skip
    }
}
