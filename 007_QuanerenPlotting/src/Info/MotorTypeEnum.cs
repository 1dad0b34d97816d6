/*
 * Lists motor types; Unknown is zero, so it is the default.
 */
namespace Quaneren.Plotting.Info
{
    public enum MotorTypeEnum
    {
        Unknown,
        Servo,
        Stepper
    }
}
