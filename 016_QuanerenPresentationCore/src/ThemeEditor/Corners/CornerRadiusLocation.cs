/*
 * All corners, or one named corner, listed clockwise from top-left.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Corners
{
    public enum CornerRadiusLocation
    {
        All,
        TopLeft,
        TopRight, 
        BottomRight,
        BottomLeft
    }
}
