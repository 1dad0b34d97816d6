/*
 * Cancels an entity drag. In the drag-entities state, it shows every part of the dragged entities
 * again, ends bitmap rendering on the canvas and moves the editor into the canceled-operation
 * state. In any other state the action does nothing.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelDraggingEntities : Action
    {
        public CancelDraggingEntities(IEditor editor) : base(editor, false) { }

        public override string Id { get; } = "CancelDraggingEntities";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Three input profiles trigger the cancel: an Escape press, a mouse-down with the
                // given button states, and the same mouse-down while one Alt key is held.
                yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Pressed, new[] { Key.LeftAlt, Key.RightAlt },
                    ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.DragEntities dragEntities))
                return;

            ChangeVisibilityOfEntityParts(dragEntities.Entities, Core.Editors.EntityParts.All, true);
            Canvas.EndBitmapRendering();

            CurrentState = new OperationCanceled(isNotCancelingWithLeftMouseDown: false);
        }
    }
}
