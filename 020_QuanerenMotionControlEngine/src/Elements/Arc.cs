/*
 * Models a circular arc given by a start point, a center and a signed sweep, and works out the
 * radius, length and start angle once in the constructor. A negative sweep marks the arc as
 * clockwise. The same stored length is returned for every consumer type, though only the Gantry
 * consumer is listed as supported. Working out the entry velocity can also lower the caller's end
 * velocity for that consumer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Quaneren.Core.Mathematics;
using Quaneren.MotionControl.Engine.Utilities;
using static Quaneren.MotionControl.Engine.Utilities.Utilities;

namespace Quaneren.MotionControl.Engine.Elements {
  [DebuggerDisplay("{DebuggerDisplay,nq}")]
  public sealed class Arc : Element {
    private readonly double _length;

    public Arc(Point start, Point center, double sweep, int toolIndex, double nextElementAngleChange)
      : base(toolIndex, nextElementAngleChange) {
      Start = start;
      Center = center;
      Sweep = sweep;
      IsClockwise = sweep < 0;

      Point diff = Start - Center;
      Radius = diff.Length;
      // The length is radius times the absolute sweep, so sweep is in radians; for example, radius
      // 2 with sweep -π/2 gives length π.
      _length = Radius * Math.Abs(sweep);
      StartAngle = Math.Atan2(diff.Y, diff.X);
    }

    public double Sweep { get; }
    public Point Start { get; }
    public Point Center { get; }
    public double StartAngle { get; }
    public bool IsClockwise { get; }

    public override double GetLength(ConsumerType type) => _length;
    public override double Radius { get; }
    public override ConsumerType[] SupportedTypes => new[] { ConsumerType.Gantry };
    internal override ThetaChange ThetaChangeType => ThetaChange.Dependent;

    protected override double GetMaximumExitVelocity(ToolProfile tool)
      => GetMaximumVelocity(tool, Descriptor, Radius, _length, AccelerationType.Both);

    protected override double GetMaximumEntryVelocity(MotionSettings settings, MotionConsumer consumer, Dictionary<ConsumerType, double> endVelocities) {
      double exitVelocity;
      double result = GetMaxLinearEntryVelocity(consumer.GetProfile(ToolIndex), _length, Radius, endVelocities[consumer.Type], out exitVelocity);
      // This writes into the caller's dictionary, so later lookups for this consumer see the lower
      // exit velocity.
      if (exitVelocity < endVelocities[consumer.Type]) {
        endVelocities[consumer.Type] = exitVelocity;
      }

      return result;
    }

    public override Point GetTangentVector(ConsumerType type, double displacement) {
      // Displacement is clamped to the range 0 to length and turned into the angle travelled. A
      // quarter turn is added because the tangent is perpendicular to the radius.
      double angle = Math.Max(0, Math.Min(displacement, _length)) / Radius + CallabexMath.HalfPI;
      double rAngle = IsClockwise ? StartAngle - angle : StartAngle + angle;
      double x = Math.Cos(rAngle);
      double y = Math.Sin(rAngle);
      return new Point(x, y);
    }

    public override bool CanTangentElementBeCombined(Element element) {
      if (element is Arc arc) {
        // A tolerance of double.Epsilon means only radii that are practically identical can be
        // combined.
        return Math.Abs(arc.Radius - Radius) < double.Epsilon;
      }

      return false;
    }
  }
}
