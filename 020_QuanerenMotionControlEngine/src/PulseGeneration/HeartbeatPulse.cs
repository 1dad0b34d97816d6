/*
 * Immutable pulse counts for the X, Y and theta axes for one heartbeat, fixed at construction.
 */
using System.Diagnostics;

namespace Quaneren.MotionControl.Engine.PulseGeneration
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class HeartbeatPulse
    {
        public HeartbeatPulse(int x, int y, int theta)
        {
            XPulses = x;
            YPulses = y;
            ThetaPulses = theta;
        }

        public int XPulses { get; }
        public int YPulses { get; }
        public int ThetaPulses { get; }
    }
}
