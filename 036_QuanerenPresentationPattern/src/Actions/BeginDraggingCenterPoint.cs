/*
 * Starts a drag or snap of a center point once the mouse has moved far enough with a button held.
 * Mouse-move profiles under SetupId pick the center point nearest the cursor, and mouse-down
 * profiles under Id reuse the point already recorded. Execute acts only when no other state is
 * active. It stores a BypassSetupConditions state that names the follow-up action, the point and
 * its on-screen position, then hands the same input to SnapEntities when Ctrl alone is held, or to
 * DragEntities otherwise.
 */
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Pattern.States;
using System.Collections.Generic;
using System.Windows.Input;
using VectorExtensions = Quaneren.Presentation.Core.Rendering.Extensions.VectorExtensions;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;

namespace Quaneren.Presentation.Pattern.Actions
{

    public sealed class BeginDraggingCenterPoint : Action
    {
        public BeginDraggingCenterPoint(IEditor editor) : base(editor) { }

        public override string Id => nameof(BeginDraggingCenterPoint);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Each group of five profiles covers the plain gesture plus one, two, three or all
                // of ModifierMouseProfile.AllModifiers, so held modifiers never stop the gesture
                // from matching.
                yield return new MouseProfile(SetupId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(SetupId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(SetupId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(SetupId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
                yield return new ModifierMouseProfile(SetupId, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.All);

                // For clicking center point:
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, ModifierMouseProfile.AllModifiers, ModifierKeyState.All);
            }
        }

        /// <summary>
        /// Returns true only when a center point is recorded and the pointer has travelled at least
        /// 4.0 by InputEventManager.TrackedLength. Mouse-down input under Id never looks up a new
        /// point, so it depends on one recorded by an earlier setup move.
        /// </summary>
        private bool HasValidSetupConditions(ProfileData data, out CenterPoint centerPoint)
        {
            if (data.Profile.ID == SetupId && InteractiveObjectClicked is null)
            {
                // The point is recorded only once per gesture. The as cast leaves it null when the
                // nearest interactive point is not a CenterPoint, so a later setup move can try
                // again.
                InteractiveObjectClicked = SelectionAssistant.ClosestInteractivePoint as CenterPoint;
            }

            centerPoint = InteractiveObjectClicked as CenterPoint;
            // A tracked length of 3.9 fails and 4.0 passes, so a short jitter while clicking does
            // not start a drag.
            return !(centerPoint is null) && InputEventManager.TrackedLength >= 4.0;
        }

        public override void Execute(ProfileData data)
        {
            if (CurrentState is None && HasValidSetupConditions(data, out var centerPoint))
            {
                // This is an exact match, so Ctrl together with Shift falls through to the plain
                // drag.
                if (CurrentModifierFlags == ModifierFlags.Ctrl)
                {
                    // The state is set before Run so the snap action finds the chosen point and
                    // its view position, converted from model coordinates by the viewer, already
                    // in place.
                    CurrentState = new BypassSetupConditions(null, typeof(SnapEntities), centerPoint, Canvas.Viewer.GetViewPoint(centerPoint.Position.ToVector2()).ToPoint());
                    this.Run<SnapEntities>(data);
                }
                else
                {
                    CurrentState = new BypassSetupConditions(null, typeof(DragEntities), centerPoint, Canvas.Viewer.GetViewPoint(centerPoint.Position.ToVector2()).ToPoint());
                    this.Run<DragEntities>(data);
                }
            }
        }
    }
}
