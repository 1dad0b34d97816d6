/*
 * Material search field: Name, UniqueId, or either one through NameOrId.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public enum SearchFields
    {
        Name,
        UniqueId,
        NameOrId
    }
}
