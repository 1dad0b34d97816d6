/*
 * Names three kinds of mouse event, numbered from zero.
 */
namespace Quaneren.Presentation.Core.Inputs.Profiles.Mouse
{
    public enum MouseEvent
    {
        MouseMove = 0,
        MouseDown = 1,
        MouseUp = 2
    }
}
