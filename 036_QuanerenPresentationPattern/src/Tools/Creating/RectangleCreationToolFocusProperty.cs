/*
 * Rectangle entry fields: start X and Y, then Width and Height.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public enum RectangleCreationToolFocusProperty
    {
        StartX,

        StartY,

        Width,

        Height
    }
}
