/*
 * Sort direction, with None as 0, followed by Ascending and Descending.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public enum SortOrder
    {
        None,
        Ascending,
        Descending
    }
}
