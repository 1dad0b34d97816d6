/*
 * Closed-form timing for a straight-line move under constant acceleration or constant velocity.
 * Each result carries a flag that is false when the requested distance cannot be reached.
 */
using System;
using System.Diagnostics;

namespace Quaneren.MotionControl.Engine
{
    internal static class TimeFunctions
    {
        internal static TimeValue ComputeTimeToAccelerate(double distance, double currentVelocity, double acceleration)
        {
            // Solves d = v·t + ½·a·t² for t, where this is the discriminant v² + 2·a·d.
            double underSquareRoot = currentVelocity * currentVelocity + 2 * acceleration * distance;

            // Negative only when deceleration stops the motion before the distance is covered.
            // Example: v=10, a=-2, d=30 gives 100 − 120 = -20, so it returns the stopping time 5
            // and marks it inaccurate.
            if (underSquareRoot < 0) 
                return new TimeValue(-currentVelocity / acceleration, false);
            return new TimeValue((Math.Sqrt(underSquareRoot) - currentVelocity) / acceleration, true);
        }
        internal static TimeValue ComputeTimeAtConstantVelocity(double distance, double velocity, double acceleration)
        {
            // The acceleration argument is ignored; time is just distance over velocity, which is
            // infinite or NaN at zero velocity.
            return new TimeValue(distance / velocity, true);
        }
    }

    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    internal class TimeValue
    {
        public TimeValue(double value, bool isAccurate)
        {
            Value = value;
            IsAccurate = isAccurate;
        }

        public double Value { get; }
        public bool IsAccurate { get; }
    }
}
