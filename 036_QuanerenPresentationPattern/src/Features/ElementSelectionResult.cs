/*
 * Three-state element selection result that adds Mixed beside plain True and False.
 */
namespace Quaneren.Presentation.Pattern.Features
{
    public enum ElementSelectionResult
    {
        True,

        False,

        Mixed
    }
}
