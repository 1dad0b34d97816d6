/*
 * Arc sweep entry fields: None is zero, then center X/Y, start X/Y and Sweep.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public enum ArcSweepCreationToolFocusProperty
    {
        None = 0,

        CenterX,

        CenterY,

        StartX,

        StartY,

        Sweep
    }
}
