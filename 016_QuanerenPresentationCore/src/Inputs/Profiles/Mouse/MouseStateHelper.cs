/*
 * Reduces a mouse event's three button states to one MouseState. It recognises a single pressed
 * button, or left and right pressed together with middle released.
 */
using System.Windows.Input;

namespace Quaneren.Presentation.Core.Inputs.Profiles.Mouse
{
    public static class MouseStateHelper
    {
        private static bool IsLeftMouseButtonOnly(MouseEventArgs e)
        {
            return e.LeftButton == MouseButtonState.Pressed
                && e.RightButton == MouseButtonState.Released
                && e.MiddleButton == MouseButtonState.Released;
        }

        private static bool IsRightMouseButtonOnly(MouseEventArgs e)
        {
            return e.LeftButton == MouseButtonState.Released
                && e.RightButton == MouseButtonState.Pressed
                && e.MiddleButton == MouseButtonState.Released;
        }

        private static bool IsMiddleMouseButtonOnly(MouseEventArgs e)
        {
            return e.LeftButton == MouseButtonState.Released
                && e.RightButton == MouseButtonState.Released
                && e.MiddleButton == MouseButtonState.Pressed;
        }

        private static bool IsLeftRightMouseButtonsPressed(MouseEventArgs e)
        {
            return e.LeftButton == MouseButtonState.Pressed
                && e.RightButton == MouseButtonState.Pressed
                && e.MiddleButton == MouseButtonState.Released;
        }

        public static MouseState GetMouseState(MouseEventArgs e)
        {
            // Every check is exact, requiring the remaining buttons to be released. Left plus
            // middle, all three pressed, or none pressed match nothing and fall through to None.
            if (IsLeftMouseButtonOnly(e))
            {
                return MouseState.Left;
            }

            if (IsRightMouseButtonOnly(e))
            {
                return MouseState.Right;
            }

            if (IsMiddleMouseButtonOnly(e))
            {
                return MouseState.Middle;
            }

            if (IsLeftRightMouseButtonsPressed(e))
            {
                return MouseState.LeftRight;
            }

            return MouseState.None;
        }
    }
}
