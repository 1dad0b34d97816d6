/*
 * One generated pulse along an element, with an immutable snapshot of the tool, pulse index,
 * timing from the element start, kinematic state, heading and per-axis X/Y fraction and
 * displacement. Properties are get-only, so WithTheta is the only way to get changed data. It
 * returns a new instance and leaves the original, and any list holding it, untouched.
 */
using Quaneren.MotionControl.Engine.Elements;

namespace Quaneren.MotionControl.Engine.PulseGeneration
{
    /// <summary>
    /// This is the actual pulse.
    /// </summary>
    public class PathPulse
    {
        public PathPulse(ToolInstance tool, int pulseNumber, double totalTime, double timeFromLastPulse,
                         double currentAcceleration, double currentVelocity, double currentDisplacement,
                         double currentTheta, double pulseXFraction, double pulseYFraction, double thetaPulses, double pulseXDisplacement, double pulseYDisplacement)
        {
            Tool = tool;
            PulseNumber = pulseNumber;
            TotalTime = totalTime;
            TimeFromLastPulse = timeFromLastPulse;
            CurrentAcceleration = currentAcceleration;
            CurrentVelocity = currentVelocity;
            CurrentDisplacement = currentDisplacement;
            CurrentTheta = currentTheta;
            PulseXFraction = pulseXFraction;
            PulseYFraction = pulseYFraction;
            ThetaPulses = thetaPulses;
            PulseXDisplacement = pulseXDisplacement;
            PulseYDisplacement = pulseYDisplacement;
        }

        public ToolInstance Tool { get; }
        /// <summary>
        /// Position of this pulse in its sequence, as given by the caller.
        /// </summary>
        public int PulseNumber { get; }
        public double TotalTime { get; } //time from the beginning of the element

        //TimeFromLastPulse might be like 1e-32 if two pulses were of the same distance
        //In this case, CurrentVelocity will be Infinity. Definitely a rounding error, but something to be aware of
        public double TimeFromLastPulse { get; }
        public double CurrentAcceleration { get; }
        public double CurrentVelocity { get; }
        public double CurrentDisplacement { get; }
        public double CurrentTheta { get; }

        /// <summary>
        /// Per-axis share and displacement of this pulse, stored as given by the caller.
        /// </summary>
        public double PulseXFraction { get; }
        public double PulseYFraction { get; }

        /// <summary>
        /// Double rather than int, unlike HeartbeatPulse, so fractional theta pulse amounts can be
        /// carried.
        /// </summary>
        public double ThetaPulses { get; }
        public double PulseXDisplacement { get; }
        public double PulseYDisplacement { get; }

        /// <summary>
        /// Copies every other value unchanged and replaces only the heading and theta pulse amount,
        /// so theta can be filled in after the linear values are computed.
        /// </summary>
        public PathPulse WithTheta(double currentTheta, double thetaPulses)
        {
            return new PathPulse(Tool, PulseNumber, TotalTime, TimeFromLastPulse, CurrentAcceleration,
                                 CurrentVelocity, CurrentDisplacement, currentTheta, PulseXFraction,
                                 PulseYFraction, thetaPulses, PulseXDisplacement, PulseYDisplacement);
        }
    }
}
