/*
 * Cancels a marquee selection. In the marquee-selecting state, it hides the selection marquee,
 * releases mouse capture and sets the canceled-operation state. In any other state it does
 * nothing.
 */
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class CancelSelectingByMarquee : Action
    {
        public CancelSelectingByMarquee(IEditor editor) : base(editor, false) { }

        public override string Id { get; } = "CancelSelectingByMarquee";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Three triggers: an Escape press, a mouse-down with the given button states, and
                // a mouse-down with one Shift key held.
                yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                            MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed,
                            MouseButtonState.Pressed, 1, new[] { Key.LeftShift, Key.RightShift },
                            ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is MarqueeSelecting))
                return;

            SelectionMarquee.Hide();
            // Capture is released along with hiding the marquee, so mouse input is not left
            // captured once the selection ends.
            ReleaseMouseCapture();
            CurrentState = new OperationCanceled(isNotCancelingWithLeftMouseDown: false);
        }
    }
}
