/*
 * Material sort key: Name is 0 and UniqueId is 1.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public enum SortBy
    {
        Name,
        UniqueId,
    }
}
