/*
 * Two directions a mouse wheel turn can take; Up is zero.
 */
namespace Quaneren.Presentation.Core.Inputs.Profiles.Mouse
{
    public enum WheelDirection
    {
        Up = 0,
        Down = 1
    }
}
