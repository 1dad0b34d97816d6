/*
 * Zooms the canvas out when the mouse wheel turns down or the numeric keypad minus key is pressed,
 * passing the tracked pointer position to the canvas zoom.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class ZoomOut : Action
    {
        public ZoomOut(IEditor editor) : base(editor) { }

        public override string Id => "ZoomOut";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseWheelProfile(Id, WheelDirection.Down);
                yield return new KeyProfile(Id, Key.Subtract, KeyState.Down, false);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is None))
                return;

            // In Scrollable view mode the same input scrolls the canvas left and returns before
            // any zoom.
            if (ViewMode == NestEditorViewMode.Scrollable)
            {
                ScrollCanvasLeft();
                return;
            }

            // This is reached only in Zoomable mode while idle; the tracked point is converted to
            // a Vector2 for the canvas.
            Canvas.ZoomOut(Editor.InputEventManager.TrackedPoint.ToVector2());
        }
    }
}
