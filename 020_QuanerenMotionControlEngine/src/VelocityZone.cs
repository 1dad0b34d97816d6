/*
 * Lists the three phases of a motion profile, in the order they occur.
 */
namespace Quaneren.MotionControl.Engine
{
    public enum VelocityZone
    {
        Acceleration = 0,
        ConstantVelocity = 1,
        Deceleration = 2,
    }
}
