using System;

namespace Quaneren.Mathematics
{
    /// <summary>Tells the listeners of a curve what changed: the cause and the control points involved.</summary>
    public class CurveInvalidateEventArgs : EventArgs
    {
        public CurveInvalidateEventArgs(Curve2d curve, CurveInvalidateCause cause, Interval<int> points)
        {
            Curve = curve;
            Cause = cause;
            Points = points;
        }

        public Curve2d Curve { get; private set; }

        public CurveInvalidateCause Cause { get; private set; }

        public Interval<int> Points { get; private set; }
    }
}
