/*
 * Clipping operation: intersection, union, difference or exclusive or.
 */
namespace Quaneren.Core.Geometry.Clipping
{
    public enum ClipType
    {
        Intersection, Union, Difference, Xor
    }
}
