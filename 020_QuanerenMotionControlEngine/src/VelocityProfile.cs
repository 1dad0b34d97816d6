/*
 * Trapezoidal velocity profile for one move: acceleration from InitialVelocity to TargetVelocity,
 * a constant-velocity segment, then deceleration. The constructor stores only velocities and
 * rates, and the six phase time and distance values stay zero until set by callers. GetTotalTime
 * and GetCurrentVelocity read only those phase times, so they must be filled first.
 */
namespace Quaneren.MotionControl.Engine
{
    public class VelocityProfile
    {
        /// <summary>
        /// Used only by Clone, so the private-set acceleration and deceleration can be copied.
        /// </summary>
        private VelocityProfile()
        {
        }

        public VelocityProfile(double initialVelocity, double targetVelocity, double endVelocity, double acceleration, double deceleration)
        {
            InitialVelocity = initialVelocity;
            EndVelocity = endVelocity;
            TargetVelocity = targetVelocity;
            Acceleration = acceleration;
            Deceleration = deceleration;
        }

        public double InitialVelocity { get; set; }
        public double TargetVelocity { get; set; }
        public double EndVelocity { get; set; }

        public double TimeToAccelerate { get; set; }
        public double DistanceToAccelerate { get; set; }
        public double TimeAtTargetVelocity { get; set; }
        public double DistanceAtTargetVelocity { get; set; }
        public double TimeToDecelerate { get; set; }
        public double DistanceToDecelerate { get; set; }

        public double Acceleration { get; private set; }
        public double Deceleration { get; private set; }

        public double GetTotalTime()
        {
            return TimeToAccelerate + TimeAtTargetVelocity + TimeToDecelerate;
        }

        /// <summary>
        /// Chooses the phase by cumulative time. Example: initial 0, target 100, rates 50, phase
        /// times 2, 3 and 2: time 1 gives 50, time 4 gives 100, time 6 gives 100 − 50·1 = 50. Times
        /// are not clamped, so past the end the velocity keeps falling linearly, and negative times
        /// use the acceleration line.
        /// </summary>
        public double GetCurrentVelocity(double time)
        {
            if (time < TimeToAccelerate)
                return Utilities.Utilities.GetAccelerationEndVelocityFromTime(InitialVelocity, Acceleration, time);
            if (time < TimeToAccelerate + TimeAtTargetVelocity)
                return TargetVelocity;
            // Deceleration is stored positive and negated here; it starts from TargetVelocity, not
            // EndVelocity.
            return Utilities.Utilities.GetAccelerationEndVelocityFromTime(TargetVelocity, -Deceleration, time - TimeAtTargetVelocity - TimeToAccelerate);
        }

        /// <summary>
        /// Copies every field into a new independent instance, so later changes to phase values on
        /// either profile do not affect the other.
        /// </summary>
        public VelocityProfile Clone()
        {
            return new VelocityProfile()
            {
                InitialVelocity = InitialVelocity,
                TargetVelocity = TargetVelocity,
                EndVelocity = EndVelocity,
                TimeToAccelerate = TimeToAccelerate,
                DistanceToAccelerate = DistanceToAccelerate,
                TimeAtTargetVelocity = TimeAtTargetVelocity,
                DistanceAtTargetVelocity = DistanceAtTargetVelocity,
                TimeToDecelerate = TimeToDecelerate,
                DistanceToDecelerate = DistanceToDecelerate,
                Acceleration = Acceleration,
                Deceleration = Deceleration
            };
        }
    }
}
