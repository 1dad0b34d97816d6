/*
 * All sides, or one named side; All is the zero default.
 */
namespace Quaneren.Presentation.Core.ThemeEditor.Frames
{
    public enum ThicknessSide
    {
        All,
        Left,
        Top,
        Right,
        Bottom
    }
}
