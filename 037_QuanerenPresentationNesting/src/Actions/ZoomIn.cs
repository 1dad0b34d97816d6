/*
 * Zooms the canvas in when the mouse wheel turns up or the numeric keypad plus key is pressed,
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
    public class ZoomIn : Action
    {
        public ZoomIn(IEditor editor) : base(editor) { }

        public override string Id => "ZoomIn";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseWheelProfile(Id, WheelDirection.Up);
                yield return new KeyProfile(Id, Key.Add, KeyState.Down, false);
            }
        }

        public override void Execute(ProfileData data)
        {
            if(!(CurrentState is None))
                return;

            // In Scrollable view mode the same input scrolls the canvas right and returns before
            // any zoom.
            if (ViewMode == NestEditorViewMode.Scrollable)
            {
                ScrollCanvasRight();
                return;
            }

            // This is reached only in Zoomable mode while idle; the tracked point is converted to
            // a Vector2 for the canvas.
            Canvas.ZoomIn(Editor.InputEventManager.TrackedPoint.ToVector2());
        }
    }
}
