/*
 * Aborts a marquee selection. The trigger can be Escape, a mouse move with the given button
 * states, or the same move with a Shift key held. It hides the selection marquee, releases mouse
 * capture and leaves the MarqueeSelecting state.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class CancelSelectingByMarquee: Action
    {
        public CancelSelectingByMarquee(IEditor editor) : base(editor)
        {
        }

        public override string Id
        {
            get { return "CancelSelectingByMarquee"; }
        }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Pressed, 1, new List<Key> { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // Outside a marquee drag all three triggers are ignored.
            if (!(CurrentState is MarqueeSelecting))
                return;

            SelectionMarquee.Hide();
            ReleaseMouseCapture(string.Empty);

            // Shift is read from the live keyboard rather than from the profile data. If either
            // Shift key is down, the editor goes back to SelectingMultipleCopies; otherwise the
            // operation is canceled.
            CurrentState = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)
                ? (State)new SelectingMultipleCopies()
                : new OperationCanceled();
        }
    }
}
