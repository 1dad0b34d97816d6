/*
 * Pairs a velocity profile with an ElementTracker built from that same profile when the container
 * is constructed.
 */
namespace Quaneren.MotionControl.Engine
{
    public class VelocityProfileContainer
    {
        public VelocityProfileContainer(VelocityProfile profile)
        {
            Profile = profile;
            Tracker = new PulseGeneration.ElementTracker(profile);
        }

        public VelocityProfile Profile { get; }
        public PulseGeneration.ElementTracker Tracker { get; }
    }
}
