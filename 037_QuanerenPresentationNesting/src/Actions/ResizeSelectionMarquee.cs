/*
 * Drives the rubber-band selection rectangle while the mouse is dragged, with or without Shift. On
 * the first qualifying move from the None or SelectingMultipleCopies state, with no copy selected,
 * it shows the marquee from the click point. It then switches to MarqueeSelecting and captures the
 * mouse. Later moves find that state and only resize the marquee to the tracked point.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class ResizeSelectionMarquee : Action
    {
        public ResizeSelectionMarquee(IEditor editor) : base(editor)
        {
        }

        public override string Id => "ResizeSelectionMarquee";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed,
                    MouseButtonState.Released, 1, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }

        private bool HasValidSetupConditions()
        {
            // A drag only starts a marquee when no copy is selected and the tracked length is at
            // least 4, so movements shorter than that do not start one.
            return SelectedCopy == null && InputEventManager.TrackedLength >= 4;
        }

        private void SetupSelectionMarquee()
        {
            SelectionMarquee.Show(InputEventManager.ClickPoint);
            SelectionMarquee.Resize(InputEventManager.ClickPoint, InputEventManager.TrackedPoint);
            // The click point is stored in the new state because later moves resize the marquee
            // from it.
            CurrentState = new MarqueeSelecting(InputEventManager.ClickPoint);
            CaptureMouse(Cursors.Cross);
        }

        public override void Execute(ProfileData data)
        {
            // Losing focus, or mouse capture being held by something other than the view, hides
            // the marquee and skips any state change.
            if (!HasFocus || Mouse.Captured != null && !Mouse.Captured.References(View))
            {
                SelectionMarquee.Hide();
                return;
            }

            switch (CurrentState)
            {
                case None _ when HasValidSetupConditions():
                case SelectingMultipleCopies _ when HasValidSetupConditions():
                    SetupSelectionMarquee();
                    break;

                // Once marquee selection is underway, each move only stretches the rectangle
                // between the stored click point and the current pointer.
                case MarqueeSelecting marquee:
                    SelectionMarquee.Resize(marquee.ClickPoint, InputEventManager.TrackedPoint);
                    break;
            }
        }
    }
}
