/*
 * Runs an interactive rotation of the selected patterns in which each pattern turns about its own
 * location, started by a Shift+Alt drag. Setup mirrors the center rotation but renders one bitmap
 * entry per pattern, keyed by the pattern itself, and it can also start from multi-selection. When
 * rendering completes while the editor is still preparing, each bitmap description is paired with
 * the view position of its pattern's Location, and the RotatePatternsAboutCentroid state takes
 * over. Later moves set its Angle, and an active center rotation is committed instead when this
 * profile fires.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Project.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class RotatePatternsAboutCentroid : Action
    {
        public RotatePatternsAboutCentroid(IEditor editor)
            : base(editor)
        {
        }

        public override string Id { get; } = nameof(RotatePatternsAboutCentroid);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Shift+Alt dragging with the left button; Two means exactly two modifiers held,
                // so this fires only for that combination.
                yield return new ModifierMouseProfile(
                    Id,
                    MouseEvent.MouseMove,
                    MouseButtonState.Pressed,
                    MouseButtonState.Released,
                    new[] { Key.LeftShift, Key.LeftAlt, Key.RightShift, Key.RightAlt },
                    ModifierKeyState.Two);
            }
        }

        /// <summary>
        /// Shared guard for both starting states: a non-empty selection, at least 4 of horizontal
        /// drag, and an idle nest editor.
        /// </summary>
        private bool HasValidSetupConditions()
        {
            return Patterns.Selected.Any() &&
                   InputEventManager.TrackedLengthX >= 4d &&
                   NestEditor.CurrentState is None;
        }

        private void CancelOperation()
        {
            Run<CancelRotatingPatterns>();
            Run<FinalizeCanceledOperation>();
        }

        private void OnBitmapSetupCompleted(IDictionary<object, BitmapDescription> bitmapDescriptions)
        {
            // A CancelSetup state only ends bitmap rendering and returns to None; every other
            // unexpected state runs the full cancel pair.
            if (!(CurrentState is PreparingToTransformPatterns))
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

            // The keys are the objects passed in by SetupRotatingPatterns, which are Pattern
            // instances, so the cast holds. The resulting map is keyed by bitmap description
            // instead, and ToDictionary throws if two entries share one.
            var patterns = bitmapDescriptions.ToDictionary(p => p.Value, p => Canvas.Viewer.GetViewPoint(((Quaneren.Core.Pattern)p.Key).Location.ToVector2()));

            CurrentState = new States.RotatePatternsAboutCentroid(InputEventManager.ClickPoint, patterns, CancelOperation);
        }

        private void SetupRotatingPatterns()
        {
            CurrentState = new PreparingToTransformPatterns(InputEventManager.ClickPoint);

            // Each pattern is boxed to object to match the callback's dictionary key type, and its
            // render descriptions are copied into a list of their own.
            var patternRenderDescriptions = Patterns.Selected.ToDictionary(p => (object)p, p => Patterns[p].RenderDescriptions.ToList());

            Canvas.BeginBitmapRendering(
                GenerateBitmapOption.BackgroundAndForeground,
                patternRenderDescriptions,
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
                // When a guard fails, no case matches, so the action does nothing rather than
                // falling to a later case.
                case None _ when HasValidSetupConditions():
                case SelectingMultiplePatterns _ when HasValidSetupConditions():
                    SetupRotatingPatterns();

                    break;

                case States.RotatePatternsAboutCentroid rotatePatterns:
                    // The angle is computed the same way as for the center rotation: dragging 96
                    // pixels left at 96 pixels per inch yields -1.
                    rotatePatterns.Angle =
                        (float)(InputEventManager.TrackedPoint - rotatePatterns.ClickPoint).X /
                        (float)WindowScaleManager.CurrentDpiScale.PixelsPerInchX;

                    break;

                case States.RotatePatternsAboutCenter _:
                    // If this profile fires while the center rotation is active, that rotation is
                    // committed with the same profile data.
                    Editor.Run<CommitRotatedPatternsAboutCenter>(data);

                    break;
            }
        }
    }
}
