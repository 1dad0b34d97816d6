/*
 * Mouse button states; LeftRight's value 3 equals Left plus Right, though the enum has no Flags
 * attribute.
 */
namespace Quaneren.Presentation.Core.Inputs.Profiles.Mouse
{
    public enum MouseState
    {
        None = 0,
        Left = 1,
        Right = 2,
        LeftRight = 3,
        Middle = 4
    }
}
