/*
 * Ends a copy drag without committing it. When the editor is in the DragCopies state, an Escape
 * press or a mouse move matching the given button states clears the nested border graphic, stops
 * bitmap rendering and switches the editor to OperationCanceled.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class CancelDraggingCopies : Action
    {
        public CancelDraggingCopies(IEditor editor) : base(editor)
        {
        }

        public override string Id
        {
            get { return "CancelDraggingCopies"; }
        }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Pressed, MouseButtonState.Released);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Both profiles fire in any state, so this guard keeps the action from touching the
            // canvas unless a drag is in progress.
            if (!(CurrentState is DragCopies))
                return;

            // The border graphic may be absent, hence the null-conditional call; the state is
            // changed only after the canvas cleanup.
            NestedBorderGraphic?.Reset();
            Canvas.EndBitmapRendering();
            CurrentState = new OperationCanceled();
        }
    }
}
