/*
 * Finishes a marquee drag when the left mouse button is released, with or without Shift held. It
 * acts only while the current state is MarqueeSelecting, which ResizeSelectionMarquee sets once a
 * drag is long enough. It then turns the marquee into a rectangle and returns to idle. After that
 * it either extends the virtual selection or selects entities through an undo report, adding to
 * the selection instead of replacing it when Shift is held.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class SelectEntitiesByMarquee : Action
    {
        public SelectEntitiesByMarquee(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(SelectEntitiesByMarquee);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Left-button release without modifiers; the second profile matches the same
                // release with a left or right Shift key held.
                yield return new MouseProfile(Id,
                                              MouseEvent.MouseUp,
                                              MouseButton.Left);
                yield return new ModifierMouseProfile(Id,
                                                      MouseEvent.MouseUp,
                                                      MouseButtonState.Released,
                                                      MouseButtonState.Released,
                                                      MouseButtonState.Released,
                                                      MouseButton.Left,
                                                      1,
                                                      new[]
                                                      {
                                                          Key.LeftShift, Key.RightShift
                                                      },
                                                      ModifierKeyState.One);
            }
        }

        public override void Execute(ProfileData data)
        {
            // A release that did not end a marquee drag is ignored, for example a plain click,
            // which never reaches MarqueeSelecting because its tracked length stays under 4.
            if (!(CurrentState is MarqueeSelecting selecting))
            {
                return;
            }

            // The rectangle runs from the press point kept in the state to the current tracked
            // pointer position, and the marquee is hidden in the same call.
            Rect selectionRectangle = SelectionMarquee.SelectAndHide(selecting.ClickPoint, InputEventManager.TrackedPoint);
            Idle();

            // Shift comes from the live modifier flags, not from which profile matched.
            var isAdditive = CurrentModifierFlags.HasFlag(ModifierFlags.Shift);

            // The virtual branch makes no undo report and keeps the mouse capture; every other
            // case selects for real with a report.
            if (EntityVisuals.VirtuallySelectedInteractive.Any() && isAdditive)
            {
                SelectEntitiesVirtually(selectionRectangle);
            }
            else
            {
                var report = new SelectEntitiesByMarqueeReport();
                SelectEntities(selectionRectangle, report, isAdditive);

                // The capture taken when the marquee was set up is released only on this branch.
                ReleaseMouseCapture(string.Empty);
            }
        }
    }
}
