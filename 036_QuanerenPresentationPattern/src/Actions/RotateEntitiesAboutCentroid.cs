/*
 * Rotates entities about their common centre while Shift and Alt (optionally also Ctrl) are held
 * during a mouse drag. Control passes through editor states. Once the drag has moved at least 4
 * units horizontally, a setup state becomes a preparing state; the entities are hidden and
 * rendered to bitmaps. When rendering completes, the callback installs the rotating state, and
 * each later mouse move turns horizontal displacement into an angle. Cancelling runs the cancel
 * action and then the finalize action.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;
using SharpDX;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using RotateEntityUtilities = Quaneren.Core.Entities.RotateEntityUtilities;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class RotateEntitiesAboutCentroid : Action
    {
        public RotateEntitiesAboutCentroid(IEditor editor) : base(editor, false) { }

        public override string Id
        {
            get { return "RotateEntitiesAboutCentroid"; }
        }

        public override IEnumerable<Core.Inputs.Profile> Profiles
        {
            get
            {
                // Each profile lists the modifiers from one side of the keyboard only. The
                // three-key variants add that side's Ctrl.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
                    new[]
                    {
                        Key.LeftShift,
                        Key.LeftAlt
                    },
                    Core.Inputs.Profiles.Keyboard.ModifierKeyState.Two);

                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
                    new[]
                    {
                        Key.RightShift,
                        Key.RightAlt
                    },
                    Core.Inputs.Profiles.Keyboard.ModifierKeyState.Two);

                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
                    new[]
                    {
                        Key.LeftShift,
                        Key.LeftAlt,
                        Key.LeftCtrl
                    },
                    Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);

                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released,
                    new[]
                    {
                        Key.RightShift,
                        Key.RightAlt,
                        Key.RightCtrl
                    },
                    Core.Inputs.Profiles.Keyboard.ModifierKeyState.Three);
            }
        }

        /// <summary>
        /// Used both when the bitmap callback finds an unexpected state and as the cancel callback
        /// handed to the rotating state. It cancels first, then finalizes.
        /// </summary>
        private void CancelOperation()
        {
            Run<CancelRotatingEntities>();
            Run<FinalizeOperation>();
        }

        private void OnBitmapSetupCompleted(IDictionary<object, BitmapDescription> bitmapDescriptions)
        {
            // The callback can arrive after the state has moved on. Any state other than the
            // preparing one aborts the whole operation.
            var state = CurrentState as PreparingToRotateEntitiesAboutCentroid;

            if (state is null)
            {
                CancelOperation();
                return;
            }

            // The bounds of all entities together give the shared pivot, which is kept in model
            // coordinates.
            var bounds = RotateEntityUtilities.GetBounds(state.Entities);

            // Each bitmap is keyed by its entity, because the dictionary passed to
            // BeginBitmapRendering is keyed by entity objects. This gives every bitmap its own
            // entity centre, converted to view coordinates.
            var entityCenters = bitmapDescriptions.ToDictionary(p => p.Value, 
                p => Canvas.Viewer.GetViewPoint(RotateEntityUtilities.GetBounds((Entity)p.Key).Center.ToVector2()));

            // The preparing state's click point, entities and visual guide carry over unchanged
            // into the rotating state.
            CurrentState = new States.RotateEntitiesAboutCentroid(
                state.ClickPoint,
                state.Entities,
                entityCenters,
                bounds.Center,
                (RotationVisual)state.VisualGuide,
                CancelOperation);
        }

        private void SetupRotatingAboutCentroid(States.SetupRotatingEntitiesAboutCentroid state)
        {
            // The preparing state is set before rendering starts, so the completion callback can
            // tell that this operation is still current.
            CurrentState = new PreparingToRotateEntitiesAboutCentroid(null, state.ClickPoint, state.Entities, state.RotationVisual);

            // All parts of the entities are hidden while their bitmaps stand in for them.
            ChangeVisibilityOfEntityParts(state.Entities, EntityParts.All, false);

            // Each entity's render descriptions, including additional ones, become one bitmap
            // request keyed by the entity object.
            var additionalBitmaps = state.Entities
                .ToDictionary(e => (object)e, e => EntityVisuals[e].GetRenderDescriptionsWithAdditional().ToList());

            Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground, additionalBitmaps, BitmapGridConfiguration.Foreground3, OnBitmapSetupCompleted);
        }

        public override void Execute(Core.Inputs.ProfileData data)
        {
            var state = CurrentState;

            if (state == null)
                return;

            switch (state)
            {
                // A setup state waits until the tracked horizontal length reaches 4. For example,
                // 3.5 falls through the switch with no effect, while 4 starts preparation.
                case SetupRotatingEntitiesAboutCentroid setupState when InputEventManager.TrackedLengthX >= 4d:
                    SetupRotatingAboutCentroid(setupState);
                    break;

                case States.RotateEntitiesAboutCentroid rotatingState:
                    var patternSettings = EditingSource.SettingsSource.PatternEditorSettings;
                    // Only the horizontal component of the displacement from the click point
                    // drives rotation.
                    var pixels = rotatingState.GetDisplacement(InputEventManager.TrackedPoint).X;
                    // Pixels are divided by pixels per inch. For example, a 48-pixel drag at 96
                    // pixels per inch gives 0.5.
                    var preferredRotation = pixels / Canvas.DpiScale.PixelsPerInchX;

                    // With snapping on, the raw value is replaced by the nearest rotation on the
                    // configured snapping step.
                    var angle = patternSettings.IsRotationSnapping
                        ? Quaneren.Core.Nesting.Pattern.RotationConstraint.GetNearestRotation(preferredRotation, new NonnegativeDouble(patternSettings.RotationSnappingDelta, 1e-05), 0d, 0d)
                        : preferredRotation;

                    // The state is updated only when the angle differs by at least 1e-05. Moves
                    // that snap to the same step leave it untouched.
                    if (!(System.Math.Abs(rotatingState.Angle - angle) < 1e-05))
                    {
                        // The stroke width is refreshed alongside the angle, scaled by the
                        // viewer's scale factor. The angle itself is stored as a float.
                        rotatingState.ViewStrokeWidth = Canvas.Viewer.StrokeWidth * Canvas.Viewer.ScaleFactor;
                        rotatingState.Angle = (float)angle;
                    }

                    break;
            }
        }
    }
}
