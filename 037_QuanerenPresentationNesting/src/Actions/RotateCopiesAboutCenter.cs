/*
 * Lets the user drag-rotate all selected copies together about the center of their combined
 * bounds, while the left button is held with an Alt modifier. The first qualifying mouse move
 * enters PreparingToTransformCopies and asks the canvas to render the selected copies into one
 * bitmap. The render callback then switches to the rotating state, carrying the bounds center and
 * its view-space point. If setup was canceled meanwhile, the callback ends bitmap rendering
 * instead. Each later move turns horizontal drag distance into a snapped rotation delta stored on
 * that state. A move that arrives while a centroid rotation is active commits that rotation
 * instead.
 */
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Nesting.States;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AUMX = Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class RotateCopiesAboutCenter : Action
    {
        public RotateCopiesAboutCenter(IEditor editor) : base(editor)
        {
        }

        public override String Id => "RotateCopiesAboutCenter";

        public override IEnumerable<AUMX.Inputs.Profile> Profiles
        {
            get
            {
                yield return new ModifierMouseProfile(
                                    id: Id,
                                    mouseEvent: MouseEvent.MouseMove,
                                    leftButton: MouseButtonState.Pressed,
                                    rightButton: MouseButtonState.Released,
                                    modifiers: new[] { Key.LeftAlt, Key.RightAlt },
                                    modifierState: ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Rotation starts only with at least one selected copy, permission to change copy
        /// properties and a tracked horizontal travel of at least 4, so a tiny drag does not begin
        /// a rotation.
        /// </summary>
        private Boolean HasValidSetupConditions()
        {
            return CurrentCopies.Selected.Any()
                && CanChangeCopyProperties
                && (InputEventManager.TrackedLengthX >= 4d);
        }

        private void CancelOperation()
        {
            // Order matters: the rotation is canceled first and only then is the canceled
            // operation finalized.
            Run<CancelRotatingCopies>();
            Run<FinalizeCanceledOperation>();
        }

        /// <summary>
        /// Callback for the bitmap rendering started in SetupRotatingCopies; by the time it runs
        /// the state may have moved on, so the branch is chosen from the current state.
        /// </summary>
        private void OnBitmapSetupCompleted(AUMX.Rendering.Elements.BitmapDescription bitmapDescription)
        {
            if (CurrentState is PreparingToTransformCopies state)
            {
                // Aggregate has no seed, so this needs a non-empty selection, which
                // HasValidSetupConditions checked before rendering started.
                var bounds = CurrentCopies.Selected.Select(c => c.GetBounds()).Aggregate((b1, b2) => b1.Combine(b2));
                var centerPoint = bounds.Center;
                // The bounds center is converted to view coordinates to serve as the on-screen
                // pivot.
                var viewPoint = Canvas.Viewer.GetViewPoint(centerPoint.ToVector2());
                CurrentState = new States.RotateCopiesAboutCenter(state.ClickPoint, bitmapDescription, centerPoint, viewPoint, CancelOperation);
            }
            else if (CurrentState is CancelSetup)
            {
                // CancelSetup means cancellation was requested while the bitmap was still being
                // rendered, so rendering is ended and the action returns to None.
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
            // The state is set before rendering starts so that the callback finds
            // PreparingToTransformCopies and can reuse the click point.
            CurrentState = new PreparingToTransformCopies(InputEventManager.ClickPoint);

            Canvas.BeginBitmapRendering(
                generateBitmapOption: AUMX.Rendering.GenerateBitmapOption.BackgroundAndForeground,
                renderData: CurrentCopies.Selected.SelectMany(c => CurrentCopies[c].RenderDescriptions),
                bitmapGridConfiguration: AUMX.Rendering.BitmapGridConfiguration.Foreground3,
                callback: OnBitmapSetupCompleted);
        }

        private void ContinueRotatingCopies(States.RotateCopiesAboutCenter state)
        {
            // Only horizontal drag counts, measured in inches: a 192-pixel drag at 96 pixels per
            // inch gives 2.
            var angle = state.GetDisplacement(InputEventManager.TrackedPoint).X / (Single)AUMX::WindowScaleManager.CurrentDpiScale.PixelsPerInchX;

            // If any selected copy cannot rotate, state.Angle keeps its previous value.
            if (CurrentCopies.Selected.Any(c => !c.Source.Constraints.Rotation.CanRotate()))
            {
                return;
            }
            if (AlignmentManager.CurrentAlignmentLayer != null && CurrentCopies.Selected.Any(c => c.GetAlignmentEntities(AlignmentManager.CurrentAlignmentLayer).Any()))
            {
                // When any selected copy has entities in the current alignment layer, the delta is
                // snapped with a step of π instead of the copies' own constraints.
                angle = (Single)Quaneren.Core.Nesting.Pattern.RotationConstraint.GetNearestRotation(angle, new NonnegativeDouble(Math.PI, 1e-5));
            }
            
            else
            {
                // With several copies, the constraint with the largest Step among them is used.
                var copyRotationConstraint = CurrentCopies.Selected.Select(c => c.Source.Constraints.Rotation).OrderByDescending(r => (Double)r.Step).First();
                if (CurrentCopies.Selected.Count == 1)
                {
                    var initialCopyRotation = Quaneren.Core.Nesting.Pattern.InitialCopyRotation.GetInitialCopyRotation(CurrentCopies.Selected[0].Source);

                    // For a single copy the absolute rotation (current plus delta) is snapped
                    // relative to its initial rotation, and the current rotation is then
                    // subtracted back out; if current is 0.1 and the snapped absolute value is
                    // 0.5, the stored delta is 0.4.
                    angle = (Single)(copyRotationConstraint.GetNearestConstrainedRotation(CurrentCopies.Selected[0].Rotation + angle, initialCopyRotation) - CurrentCopies.Selected[0].Rotation);
                }
                else {
                    // For several copies the delta itself is snapped, not each copy's absolute
                    // rotation.
                    angle = (Single)Quaneren.Core.Nesting.Pattern.RotationConstraint.GetNearestRotation(angle, copyRotationConstraint.Step);
                }
            }

            state.Angle = angle;

            NestedBorderGraphic?.Transform();
        }

        public override void Execute(AUMX.Inputs.ProfileData data)
        {
            switch (CurrentState)
            {
                case None _ when HasValidSetupConditions(): SetupRotatingCopies(); break;
                case States.RotateCopiesAboutCenter state: ContinueRotatingCopies(state); break;
                // A centroid rotation in progress is committed through the nest editor rather than
                // continued here.
                case States.RotateCopiesAboutCentroid _: ((AUMX.INestEditor)Editor).Run<CommitRotatedCopiesAboutCentroid>(null); break;
                default: break;
            }
        }
    }
}
