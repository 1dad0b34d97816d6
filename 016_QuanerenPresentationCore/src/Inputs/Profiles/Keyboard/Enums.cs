/*
 * Declares keyboard profile enums whose members take implicit values from zero.
 */
namespace Quaneren.Presentation.Core.Inputs.Profiles.Keyboard
{
    public enum KeyState
    {
        Down,
        Up
    }

    public enum ModifierKeyState
    {
        All,
        One,
        Two,
        Three
    }
}
