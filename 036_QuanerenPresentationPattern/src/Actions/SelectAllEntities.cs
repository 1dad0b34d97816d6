/*
 * Ctrl+A binding that selects every entity of the editable pattern, only from the idle None state
 * or the SnapCursor state. In SnapCursor it suspends the snap controller around the selection and
 * re-enables it later through the canvas dispatch queue.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SelectAllEntities : Action
    {
        public SelectAllEntities(IEditor editor) : base(editor)
        {
        }

        public override string Id { get; } = nameof(SelectAllEntities);

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                    Key.A,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftCtrl, Key.RightCtrl },
                    ModifierKeyState.One);
            }
        }

        private void DoSelectAll()
        {
            // This call names a method, not the class itself.
            SelectAllEntities();
            RefreshPanelContent();
        }

        private void DoSelectAllWithSnapping(States.SnapCursor state)
        {
            state.SnapController.Disable(true, null);

            SelectAllEntities();

            // Re-enabling is queued rather than done inline, in Shift cursor-point mode; this path
            // does not call RefreshPanelContent.
            Canvas.QueueDispatch(() => state.SnapController.Enable(new CursorPointMode(ModifierFlags.Shift)));
        }

        public override void Execute(ProfileData data)
        {
            // && binds before ||, so a busy editor blocks the action unless it is in SnapCursor.
            // An empty pattern, or one whose entities are all already selected, also ends it.
            if (IsBusy && !(CurrentState is SnapCursor) ||
                !EditingSource.EditablePattern.Entities.Any() ||
                !GetUnselectedEntities<Entity>().Any())
            {
                return;
            }

            // States other than SnapCursor and None match no case, so nothing happens in them.
            switch (CurrentState)
            {
                case SnapCursor state:
                    DoSelectAllWithSnapping(state);
                    break;

                case Core.Editors.States.None _:
                    DoSelectAll();
                    break;
            }
        }
    }
}
