/*
 * Runs an interactive rotation of the selected patterns about the center of their combined bounds,
 * driven by an Alt drag. The first qualifying mouse move puts the editor in
 * PreparingToTransformPatterns and asks the canvas to render the selection to a bitmap.
 * OnBitmapSetupCompleted then switches to the RotatePatternsAboutCenter state, carrying the click
 * point, the bitmap, the world center and its view position. Later moves update that state's Angle
 * from the horizontal drag, and a cancelled setup or an unexpected state ends through
 * CancelOperation.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Project.States;
using SharpDX;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class RotatePatternsAboutCenter : Action
    {
        public RotatePatternsAboutCenter(IEditor editor)
            : base(editor)
        {
        }

        public override string Id { get; } = nameof(RotatePatternsAboutCenter);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Alt dragging with the left button; One means Alt alone, so Shift+Alt is left to
                // the centroid action.
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftAlt, Key.RightAlt },
                    ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Cancelling always runs CancelRotatingPatterns before FinalizeCanceledOperation; the
        /// rotation state receives this method as its cancel callback.
        /// </summary>
        private void CancelOperation()
        {
            Run<CancelRotatingPatterns>();
            Run<FinalizeCanceledOperation>();
        }

        private void OnBitmapSetupCompleted(BitmapDescription bitmapDescription)
        {
            // The state may have changed by the time rendering finishes. CancelSetup only needs
            // the bitmap rendering ended and a return to None, while any other state goes through
            // the full cancel pair.
            if (!(CurrentState is PreparingToTransformPatterns setupData))
            {
                if (CurrentState is CancelSetup)
                {
                    Canvas.EndBitmapRendering();
                    CurrentState = new None();

                    return;
                }

                CancelOperation();

                return;
            }

            // The center is taken from the selection as it is now, in world coordinates, and is
            // also converted to a view point for the on-screen rotation.
            var center = new RectangularBounds(Patterns.Selected.Select(p => p.GetPresentationBounds())).Center;
            var centerPoint = Canvas.Viewer.GetViewPoint(center.ToVector2());

            CurrentState = new States.RotatePatternsAboutCenter(
                setupData.ClickPoint,
                bitmapDescription,
                center,
                centerPoint,
                CancelOperation);
        }

        private void SetupRotatingPatterns()
        {
            CurrentState = new PreparingToTransformPatterns(InputEventManager.ClickPoint);

            // Only the selected patterns' render descriptions go into the bitmap; the rotation
            // state itself is created later, in the callback.
            Canvas.BeginBitmapRendering(
                GenerateBitmapOption.BackgroundAndForeground,
                Patterns.Selected.SelectMany(p => Patterns[p].RenderDescriptions),
                BitmapGridConfiguration.Foreground3,
                OnBitmapSetupCompleted);
        }

        public override void Execute(ProfileData data)
        {
            if (!CanEditPatterns)
            {
                return;
            }

            switch (CurrentState)
            {
                case None _:
                    // A rotation starts only after the drag has covered at least 4 along X, and
                    // only while the nest editor is idle.
                    if (Patterns.Selected.Any() &&
                        InputEventManager.TrackedLengthX >= 4d &&
                        NestEditor.CurrentState is None)
                    {
                        SetupRotatingPatterns();
                    }

                    break;

                case States.RotatePatternsAboutCenter rotatePatterns:
                    // Angle is the horizontal drag from the click point divided by the screen's
                    // horizontal pixels per inch, unclamped and negative when dragging left.
                    // Moving 48 pixels right at 96 pixels per inch gives 0.5.
                    rotatePatterns.Angle =
                        (float)(InputEventManager.TrackedPoint - rotatePatterns.ClickPoint).X /
                        (float)WindowScaleManager.CurrentDpiScale.PixelsPerInchX;

                    break;

                case States.RotatePatternsAboutCentroid _:
                    // If this profile fires while the centroid rotation is active, that rotation
                    // is committed with the same profile data.
                    Editor.Run<CommitRotatedPatternsAboutCentroid>(data);

                    break;
            }
        }
    }
}
