/*
 * Holds an unchangeable velocity curve type together with optional start and end indices of a
 * zero-slope span; -1 means no index was given.
 */
namespace Quaneren.MotionControl.Engine.Elements {
  internal class BezierVelocityCurveShape {
    public BezierVelocityCurveShape(BezierVelocityCurveType type, int zeroSlopeStartIndex = -1,
                                    int zeroSlopeEndIndex = -1) {
      Type = type;
      ZeroSlopeStartIndex = zeroSlopeStartIndex;
      ZeroSlopeEndIndex = zeroSlopeEndIndex;
    }

    public BezierVelocityCurveType Type { get; }
    public int ZeroSlopeStartIndex { get; }
    public int ZeroSlopeEndIndex { get; }
  }
}
