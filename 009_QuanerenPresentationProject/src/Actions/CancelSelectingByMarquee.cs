/*
 * Aborts a marquee selection. When the editor is in the marquee state, it hides the marquee,
 * releases mouse capture and picks the next state by whether a Shift key is held. The profiles
 * fire it on Escape, on a mouse move with the listed button states, and on the same kind of mouse
 * move with the left or right Shift key as modifier.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class CancelSelectingByMarquee : Action
    {
        #region Constructors

        public CancelSelectingByMarquee(IEditor editor) : base(editor)
        {}

        #endregion

        #region Methods

        public override void Execute(Core.Inputs.ProfileData data)
        {
            // Outside marquee selection the action does nothing, so these shared Escape and mouse
            // profiles leave other operations alone.
            if (!(CurrentState is MarqueeSelecting))
                return;

            SelectionMarquee.Hide();
            ReleaseMouseCapture();

            // With either Shift key down, the editor goes back to multiple selection rather than a
            // plain cancel. The cast gives both branches of the conditional the common State type
            // that the assignment needs.
            CurrentState = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)
                ? new SelectingMultiplePatterns() as Core.Editors.State
                : new OperationCanceled();
        }

        #endregion

        #region Public Properties

        public override string Id => "CancelSelectingByMarquee";

        public override IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.Escape, KeyState.Down, false);
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed,
                    MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed,
                    MouseButtonState.Pressed,
                    1,
                    new[] { Key.LeftShift, Key.RightShift },
                    ModifierKeyState.One);
            }
        }

        #endregion
    }
}
