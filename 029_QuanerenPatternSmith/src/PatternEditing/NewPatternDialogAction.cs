/*
 * Named actions for the new-pattern dialog; Start, as value zero, is the default.
 */
namespace Quaneren.PatternSmith.PatternEditing
{
    public enum NewPatternDialogAction
    {
        Start,
        Stay,
        Edit,
        CloseEditor
    }
}
