/*
 * Lists whether theta changes with the motion or does not change at all.
 */
namespace Quaneren.MotionControl.Engine.Elements
{
    internal enum ThetaChange
    {
        None = 0,
        Dependent = 1,
    }
}
