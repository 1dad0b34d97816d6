/*
 * Lists external application tools; Calculator is the only member.
 */
namespace Quaneren.PatternSmith.PatternEditing
{
    public enum ExternalApplicationTool
    {
        Calculator
    }
}
