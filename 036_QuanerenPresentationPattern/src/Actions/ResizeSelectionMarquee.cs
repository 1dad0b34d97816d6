using System.Collections.Generic;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    /// Grows the selection marquee while the mouse is dragged with the button held, with or without
    /// Shift.
    /// </summary>
    public sealed class ResizeSelectionMarquee : Action
    {
        private readonly bool _checkClosestEntity;
        private readonly bool _checkClosestInteractivePoint;

        /// <summary>
        /// Either check can be turned off so that a drag starting over an entity or an interactive
        /// point still opens a marquee.
        /// </summary>
        public ResizeSelectionMarquee(IEditor editor, bool checkClosestEntity = true, bool checkClosestInteractivePoint = true)
            : base(editor, false)
        {
            _checkClosestEntity = checkClosestEntity;
            _checkClosestInteractivePoint = checkClosestInteractivePoint;
        }

        public override string Id => nameof(ResizeSelectionMarquee);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id,
                                              MouseEvent.MouseMove,
                                              MouseButtonState.Pressed,
                                              MouseButtonState.Released);
                // The Shift variant lets the same drag add to the existing selection when it is
                // released.
                yield return new ModifierMouseProfile(Id,
                                                      MouseEvent.MouseMove,
                                                      MouseButtonState.Pressed,
                                                      MouseButtonState.Released,
                                                      1,
                                                      new[]
                                                      {
                                                          Key.LeftShift, Key.RightShift
                                                      },
                                                      ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Checks whether the setup conditions for resizing the selection marquee are valid.
        /// </summary>
        /// <returns><c>true</c> when setup conditions are valid; <c>false</c> otherwise.</returns>
        private bool HasValidSetupConditions()
        {
            // The closest entity should not be hovered when resizing the selection marquee.
            if (_checkClosestEntity && SelectionAssistant.ClosestEntity != null)
            {
                return false;
            }

            // The closest interactive point should not be hovered when resizing the selection marquee.
            if (_checkClosestInteractivePoint && SelectionAssistant.ClosestInteractivePoint != null)
            {
                return false;
            }

            // Resizing the selection marquee only makes sense when the selection marquee is actually dragged (for a pure
            // click this makes no sense).
            if (InputEventManager.TrackedLength < 4d)
            {
                // A drag shorter than 4 units counts as a click, so clicks do not flash a marquee.
                return false;
            }

            return true;
        }

        private void SetupSelectionMarquee()
        {
            // Show the selection marquee and make sure that its size matches the size of the drag.
            SelectionMarquee.Show(InputEventManager.ClickPoint);
            // Resizing at once keeps the first visible frame from showing a zero-sized marquee at
            // the click point.
            SelectionMarquee.Resize(InputEventManager.ClickPoint, InputEventManager.TrackedPoint);

            // Activate the state for resizing the selection marquee which is active until the user releases the mouse button.
            CurrentState = new MarqueeSelecting(InputEventManager.ClickPoint);
            // The mouse is captured so moves and the release keep arriving while the pointer
            // leaves the view; a configured cursor override takes precedence over the cross.
            CaptureMouse(MarqueeCursorOverride ?? Cursors.Cross);
        }

        public override void Execute(ProfileData data)
        {
            // When the view lost focus or another element holds the mouse capture, any visible
            // marquee is hidden and no drag is tracked.
            if (!View.IsFocused || (Mouse.Captured != null && !Mouse.Captured.References(View)))
            {
                SelectionMarquee.Hide();
                return;
            }

            switch (CurrentState)
            {
                // Setup happens only once, from None or ButtonPressed; later moves fall into
                // MarqueeSelecting and only resize.
                case None _ when HasValidSetupConditions():
                case ButtonPressed _ when HasValidSetupConditions():
                    SetupSelectionMarquee();
                    break;

                case MarqueeSelecting selecting:
                    // The stored click point stays the fixed corner, so the marquee stretches from
                    // where the drag started.
                    SelectionMarquee.Resize(selecting.ClickPoint, InputEventManager.TrackedPoint);
                    break;
            }
        }
    }
}
