/*
 * Three kinds of project summary item; Pattern, as value zero, is the default.
 */
using Quaneren.Core;

namespace Quaneren.PatternSmith.Printing
{
    public enum ProjectSummaryItemType
    {
        Pattern,
        Material,
        Nest,
    }
}
