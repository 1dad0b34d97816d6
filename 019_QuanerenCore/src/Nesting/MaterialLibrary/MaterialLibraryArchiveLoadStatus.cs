/*
 * Result of loading a material library archive: Success, or one of three failure codes.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public enum MaterialLibraryArchiveLoadStatus
    {
        Success,
        FileCorrupted,
        FileMissing,
        Exception
    }
}
