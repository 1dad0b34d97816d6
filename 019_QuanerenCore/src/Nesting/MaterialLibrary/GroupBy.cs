/*
 * Lists two grouping modes: none, or grouping by pattern.
 */
namespace Quaneren.Core.Nesting.MaterialLibrary
{
    public enum GroupBy
    {
        None,
        Pattern 
    }
}
