/*
 * Four ordering comparisons: less than or greater than, each strict or inclusive.
 */
namespace Quaneren.Presentation.Core.Rendering
{
    public enum LogicComparison
    {
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual
    }
}
