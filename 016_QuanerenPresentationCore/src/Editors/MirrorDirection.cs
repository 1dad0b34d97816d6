namespace Quaneren.Presentation.Core.Editors
{
    /// <summary>
    /// The side on which a mirrored duplicate is placed. Vertical and Horizontal name the flips of
    /// an array's rows and columns: the next row lies above (Top), the next column to the right
    /// (Right).
    /// </summary>
    public enum MirrorDirection
    {
        Left,
        Right,
        Top,
        Bottom,
        Vertical = Top,
        Horizontal = Right
    }
}
