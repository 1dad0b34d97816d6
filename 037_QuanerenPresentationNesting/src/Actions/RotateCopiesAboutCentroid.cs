/*
 * Lets the user drag-rotate each selected copy about its own location, while the left button is
 * held with Shift and Alt modifiers. The first qualifying move, from None or from
 * SelectingMultipleCopies, enters PreparingToTransformCopies. It then requests one bitmap per
 * copy, keyed by the copy itself. The render callback maps those bitmaps and each copy's
 * view-space location into a RotateCopiesAboutCentroid state. If setup was canceled meanwhile, the
 * callback ends rendering instead. Each later move computes a snapped delta for every rotatable
 * copy, stores it in state.Rotations and rotates that copy's bitmap about its own center. A move
 * arriving during an about-center rotation commits that rotation instead.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting.States;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AUMX = Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class RotateCopiesAboutCentroid : Action
    {
        public RotateCopiesAboutCentroid(IEditor editor) : base(editor)
        {
        }

        public override String Id => "RotateCopiesAboutCentroid";

        public override IEnumerable<AUMX.Inputs.Profile> Profiles
        {
            get
            {
                // Uses modifier state Two over the Shift and Alt keys, whereas the about-center
                // action uses state One over the Alt keys alone.
                yield return new ModifierMouseProfile(
                                    id: Id,
                                    mouseEvent: MouseEvent.MouseMove,
                                    leftButton: MouseButtonState.Pressed,
                                    rightButton: MouseButtonState.Released,
                                    modifiers: new[] { Key.LeftShift, Key.LeftAlt, Key.RightShift, Key.RightAlt },
                                    modifierState: ModifierKeyState.Two);
            }
        }

        /// <summary>
        /// Same entry rule as the about-center action: a selection, permission to change copy
        /// properties and at least 4 of tracked horizontal travel.
        /// </summary>
        private Boolean HasValidSetupConditions()
        {
            return CurrentCopies.Selected.Any()
                && CanChangeCopyProperties
                && (InputEventManager.TrackedLengthX >= 4d);
        }

        private void CancelOperation()
        {
            Run<CancelRotatingCopies>();
            Run<FinalizeCanceledOperation>();
        }

        /// <summary>
        /// Receives the bitmaps keyed by the objects passed to BeginBitmapRendering, which are the
        /// selected copies.
        /// </summary>
        private void OnBitmapSetupCompleted(IDictionary<Object, BitmapDescription> bitmapDescriptions)
        {
            if (CurrentState is PreparingToTransformCopies state)
            {
                // Keys were boxed as Object in SetupRotatingCopies and are cast back to Copy here.
                var copyToBitmaps = bitmapDescriptions.ToDictionary(p => (Copy)p.Key, p => p.Value);
                // Each copy's Location is converted to a view point that becomes that copy's
                // pivot.
                var copyCenters = copyToBitmaps.ToDictionary(p => p.Key, p => Canvas.Viewer.GetViewPoint(p.Key.Location.ToVector2()));

                CurrentState = new States.RotateCopiesAboutCentroid(state.ClickPoint, copyToBitmaps, copyCenters, CancelOperation);
            }
            else if (CurrentState is CancelSetup)
            {
                // Cancellation arrived during rendering: rendering is ended and the action returns
                // to None.
                Canvas.EndBitmapRendering();
                CurrentState = new None();
            }
            else
            {
                CancelOperation();
            }
        }

        private void SetupRotatingCopies()
        {
            CurrentState = new PreparingToTransformCopies(InputEventManager.ClickPoint);

            // Each copy gets its own list of render descriptions, so the canvas produces a
            // separate bitmap per copy.
            var copyToDescription = CurrentCopies.Selected.ToDictionary(c => (Object)c, c => CurrentCopies[c].RenderDescriptions.ToList());

            Canvas.BeginBitmapRendering(
                AUMX.Rendering.GenerateBitmapOption.BackgroundAndForeground,
                copyToDescription,
                AUMX.Rendering.BitmapGridConfiguration.Foreground3,
                OnBitmapSetupCompleted);
        }

        private void ContinueRotatingCopies(States.RotateCopiesAboutCentroid state)
        {
            // The angle is horizontal drag distance in inches, as in the about-center action.
            var angle = state.GetDisplacement(InputEventManager.TrackedPoint).X / (Single)AUMX::WindowScaleManager.CurrentDpiScale.PixelsPerInchX;

            foreach (var description in state.Descriptions)
            {
                var copy = description.Key;
                var bitmap = description.Value;
                var copyConstraint = copy.Source.Constraints.Rotation;

                // Copies that cannot rotate are skipped, so their Rotations entry and bitmap
                // transform stay as they were.
                if (copyConstraint.CanRotate() == false)
                {
                    continue;
                }

                var center = state.Centers[copy];

                if (AlignmentManager.CurrentAlignmentLayer != null && copy.GetAlignmentEntities(AlignmentManager.CurrentAlignmentLayer).Any())
                {   
                    // A copy with entities in the current alignment layer is snapped with a step
                    // of π.
                    state.Rotations[copy] = (Single)RotationConstraint.GetNearestRotation(angle, 
                                        new NonnegativeDouble(Math.PI, 
                                        1e-5));
                }
                else
                {
                    var initialCopyRotation = Quaneren.Core.Nesting.Pattern.InitialCopyRotation.GetInitialCopyRotation(copy.Source);
                    // Otherwise each copy is snapped by its own constraint around its own initial
                    // rotation, and its current rotation is subtracted back out, leaving a
                    // per-copy delta.
                    state.Rotations[copy] = (Single)(copyConstraint.GetNearestConstrainedRotation(copy.Rotation + angle, initialCopyRotation) - copy.Rotation);
                }

                // The bitmap is rotated by the negated delta about the copy's view-space center.
                bitmap.Transform = Matrix3x2.Rotation(-state.Rotations[copy], center);
            }

            NestedBorderGraphic?.Transform();
        }

        public override void Execute(AUMX.Inputs.ProfileData data)
        {
            switch (CurrentState)
            {
                case None _ when HasValidSetupConditions(): SetupRotatingCopies(); break;
                case SelectingMultipleCopies _ when HasValidSetupConditions(): SetupRotatingCopies(); break;
                case States.RotateCopiesAboutCentroid state: ContinueRotatingCopies(state); break;
                // An about-center rotation in progress is committed instead of being continued.
                case States.RotateCopiesAboutCenter _: ((AUMX.INestEditor)Editor).Run<CommitRotatedCopiesAboutCenter>(null); break;
                default: break;
            }
        }
    }
}
