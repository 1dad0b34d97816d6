/*
 * Rotates entities about a center by a horizontal mouse drag with Alt held, alone or with Shift or
 * Ctrl. The drag starts in a setup state until it has moved 4 units horizontally. Then the
 * entities are hidden and a bitmap is rendered, and its completion callback installs the active
 * rotation state. Later moves turn the horizontal displacement into an optionally snapped angle
 * and may rotate the background photo with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Quaneren.Core.Entities;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.States;

using CoreEntityParts = Quaneren.Presentation.Core.Editors.EntityParts;

namespace Quaneren.Presentation.Pattern.Actions
{
    public sealed class RotateEntitiesAboutCenter : Action
    {
        public RotateEntitiesAboutCenter(IEditor editor)
            : base(editor, false)
        {
        }

        public override string Id => nameof(RotateEntitiesAboutCenter);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new Key[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new Key[] { Key.LeftShift, Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new Key[] { Key.RightShift, Key.RightAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new Key[] { Key.LeftCtrl, Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new Key[] { Key.RightCtrl, Key.RightAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new Key[] { Key.LeftShift, Key.LeftAlt, Key.LeftCtrl }, ModifierKeyState.Three);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released, new Key[] { Key.RightShift, Key.RightAlt, Key.RightCtrl }, ModifierKeyState.Three);
            }
        }

        /// <summary>
        /// Shared cancel path, also given to the rotation state as its callback: rotating is
        /// cancelled first, then the operation is finalized.
        /// </summary>
        private void CancelOperation()
        {
            Run<CancelRotatingEntities>();
            Run<FinalizeOperation>();
        }

        private void OnBitmapSetupCompleted(BitmapDescription bitmapDescription)
        {
            // If the preparing state is no longer current when the bitmap arrives, the rotation is
            // abandoned through the cancel path instead of being started.
            if (CurrentState is not PreparingToRotateEntitiesAboutCenter state)
            {
                CancelOperation();
                return;
            }

            var bounds = BeginRotatingEntitiesAboutCenter.GetBounds(BackgroundPhotoEditor, state.Entities);
            // The center is the background photo location when a photo is loaded and the
            // rotate-background setting is on; otherwise it is the center of the entity bounds.
            // The image displacement is added in both cases.
            var rotationCenter = (BackgroundPhotoEditor.HasImage && EditingSource.SettingsSource.PatternEditorSettings.IsRotatingBackgroundImageInRotateAction ? EditingSource.EditablePattern.BackgroundPhoto.Location : bounds.Center) + BackgroundPhotoEditor.ImageDisplacement;
            var rotationViewCenter = Canvas.Viewer.GetViewPoint(rotationCenter.ToVector2());

            // The photo's current rotation is stored so later angles can be applied relative to
            // it.
            CurrentState = new States.RotateEntitiesAboutCenter(Canvas, state.ClickPoint, state.Entities, bitmapDescription, bounds.Center, rotationCenter, rotationViewCenter, BackgroundPhotoEditor.Rotation, (RotationVisual)state.VisualGuide, CancelOperation);
        }

        private void SetupRotatingEntities(States.SetupRotatingEntitiesAboutCenter state)
        {
            CurrentState = new PreparingToRotateEntitiesAboutCenter(null, state.ClickPoint, state.Entities, state.RotationVisual);

            // Every part of the entities is hidden before rendering, and their render
            // descriptions, including the additional ones, are passed to the bitmap render
            // separately.
            ChangeVisibilityOfEntityParts(state.Entities, CoreEntityParts.All, false);

            Canvas.BeginBitmapRendering(GenerateBitmapOption.BackgroundAndForeground, state.Entities.SelectMany(e => EntityVisuals[e].GetRenderDescriptionsWithAdditional()), BitmapGridConfiguration.Foreground3, OnBitmapSetupCompleted);
        }

        public override void Execute(ProfileData data)
        {
            switch (CurrentState)
            {
                // Until the tracked horizontal length reaches 4, the setup state stays and the
                // move is dropped. A length of 3, for example, does nothing.
                case SetupRotatingEntitiesAboutCenter state when InputEventManager.TrackedLengthX >= 4:
                    SetupRotatingEntities(state);
                    break;

                case States.RotateEntitiesAboutCenter rotateEntitiesAboutCenter:
                {
                    var settings = EditingSource.SettingsSource.PatternEditorSettings;

                    // Dividing by pixels per inch in X makes the raw value the drag in inches. For
                    // example, 48 pixels at 96 pixels per inch gives 0.5.
                    var delta = rotateEntitiesAboutCenter.GetDisplacement(InputEventManager.TrackedPoint).X / Canvas.DpiScale.PixelsPerInchX;
                    var angle = settings.IsRotationSnapping ? Quaneren.Core.Nesting.Pattern.RotationConstraint.GetNearestRotation(delta, new Quaneren.Core.Mathematics.NonnegativeDouble(settings.RotationSnappingDelta, 1e-5), 0, 0) : delta;

                    // A move that leaves the angle within 1e-5 of the stored one skips every
                    // update below.
                    if (Math.Abs(rotateEntitiesAboutCenter.Angle - angle) < 1e-5)
                        break;

                    rotateEntitiesAboutCenter.ViewStrokeWidth = Canvas.Viewer.StrokeWidth * Canvas.Viewer.ScaleFactor;
                    rotateEntitiesAboutCenter.Angle = (float)angle;

                    // The photo is set to its starting rotation minus the angle, which is absolute
                    // rather than accumulated. For example, a start of 10 and an angle of 0.5
                    // gives 9.5.
                    if (BackgroundPhotoEditor.HasImage && EditingSource.SettingsSource.PatternEditorSettings.IsRotatingBackgroundImageInRotateAction)
                        BackgroundPhotoEditor.RotateImage(rotateEntitiesAboutCenter.BackgroundPhotoRotation - angle);

                    break;
                }
            }
        }
    }
}
