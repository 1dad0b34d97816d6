/*
 * Triangle entry fields: StartX, base side length, the two distances and a Flip field.
 */
namespace Quaneren.Presentation.Pattern.Tools.Creating
{
    public enum TriangleCreationToolFocusProperty
    {
        StartX,

        BaseSideLength,

        DistanceFromStart,

        DistanceFromEnd,
        
        Flip
    }
}
