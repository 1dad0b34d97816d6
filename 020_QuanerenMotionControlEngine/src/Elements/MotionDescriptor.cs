/*
 * Lists whether a motion is described by rotation or by linear travel.
 */
namespace Quaneren.MotionControl.Engine.Elements
{
    public enum MotionDescriptor
    {
        Theta = 0,
        Linear = 1,
    }
}
