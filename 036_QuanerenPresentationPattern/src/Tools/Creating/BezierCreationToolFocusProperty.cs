/*
 * Bezier focus fields: None as zero, then the X/Y, DeltaX/DeltaY and Length/Angle pairs.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public enum BezierCreationToolFocusProperty
    {
        None = 0,

        X,
        
        Y,

        DeltaX,

        DeltaY,

        Length,

        Angle
    }
}
