/*
 * Marks a polygon as either the subject operand or the clip operand.
 */
namespace Quaneren.Core.Geometry.Clipping
{
    public enum PolyType
    {
        Subject, Clip
    }
}
