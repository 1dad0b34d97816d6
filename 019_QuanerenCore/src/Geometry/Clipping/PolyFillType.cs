/*
 * Polygon fill rule: EvenOdd, NonZero, Positive or Negative.
 */
namespace Quaneren.Core.Geometry.Clipping
{
    public enum PolyFillType
    {
        EvenOdd,
        NonZero,
        Positive,
        Negative
    }
}
