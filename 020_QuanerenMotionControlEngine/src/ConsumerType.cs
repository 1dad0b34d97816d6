/*
 * Lists the two kinds of consumer, each with a fixed integer value.
 */
namespace Quaneren.MotionControl.Engine
{
    public enum ConsumerType
    {
        Gantry = 0,
        Conveyor = 1,
    }
}
