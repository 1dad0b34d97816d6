/*
 * Finishes an interactive in-place rotation of the selected patterns when Shift, Alt or the left
 * mouse button is released. Execute runs only in the RotatePatternsAboutCentroid state, and a zero
 * angle only clears the drag. Otherwise both editors enter CommittingChanges, each selected
 * pattern has its rotation increased by the angle while its location is kept, and ReplacePatterns
 * applies the change with a report. Self-detaching completion handlers then restore the editors:
 * the nest editor goes to None, and this one goes to SelectingMultiplePatterns if Shift is still
 * down or to None otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Project.States;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class CommitRotatedPatternsAboutCentroid : Action
    {
        public CommitRotatedPatternsAboutCentroid(IEditor editor)
            : base(editor)
        { }

        public override string Id => "CommitRotatedPatternsAboutCentroid";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
                // Here a left release with modifiers is matched with ModifierKeyState.Two over the
                // Shift and Alt keys, where the center rotation uses One over Alt alone.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
                    new[] { Key.LeftShift, Key.LeftAlt, Key.RightShift, Key.RightAlt }, ModifierKeyState.Two);
            }
        }

        /// <summary>
        /// Unlike the center variant, only the angle changes. The location is left as it is, so
        /// patterns do not move relative to one another. The summed angle is passed through
        /// ConstrainAngle.
        /// </summary>
        public static Pattern RotatePattern(Pattern pattern, double rotation)
        {
            var rotated = pattern.Rotation + rotation;
            var constrained = DoubleExtensions.ConstrainAngle(rotated, true);

            var virtualPattern = pattern.With(rotation: constrained);

            return virtualPattern;
        }

        /// <summary>
        /// Any nonzero angle counts; only an exact zero means nothing to commit.
        /// </summary>
        private static bool HasRotation(States.RotatePatternsAboutCentroid state) =>
           Math.Abs(state.Angle) > 0;

        private void CleanupState()
        {
            Canvas.EndBitmapRendering();
            InputEventManager.ResetPointsToTracked();

            // A Shift key still held at cleanup sends the editor to SelectingMultiplePatterns;
            // with no Shift down it returns to None.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                CurrentState = new SelectingMultiplePatterns();
            }
            else
            {
                CurrentState = new None();
            }

            Run<RenewPatternInfoTip>();
        }

        private void Editor_ChangesCompleted(object sender, EventArgs e)
        {
            // Detaching before cleanup keeps this handler to a single run per commit.
            ChangesCompleted -= Editor_ChangesCompleted;
            CleanupState();
        }

        private void NestEditor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Only a completion seen while the nest editor is committing ends the subscription;
            // others leave it attached.
            if (!(NestEditor.CurrentState is CommittingChanges))
            {
                return;
            }

            NestEditor.ChangesCompleted -= NestEditor_ChangesCompleted;
            NestEditor.CurrentState = new None();
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.RotatePatternsAboutCentroid state))
            {
                return;
            }

            if (!HasRotation(state))
            {
                CleanupState();
                return;
            }

            // Both editors are marked as committing before the replacement so the nest handler can
            // tell its own completion apart.
            CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();

            // These pre-rotation patterns are kept for the report and as the set being replaced.
            var oldPatterns = Patterns.Selected.ToReadOnly();
            var newPatterns = Patterns.Selected
                .Select(p => RotatePattern(p, state.Angle))
                .ToReadOnly();

            var report = new CommitRotatedPatternsAboutCentroidReport(oldPatterns, state.Angle);

            // Subscribing before ReplacePatterns ensures a completion raised inside that call is
            // handled.
            ChangesCompleted += Editor_ChangesCompleted;
            NestEditor.ChangesCompleted += NestEditor_ChangesCompleted;

            ReplacePatterns(oldPatterns, newPatterns, report,
                Core.Rendering.GeometryResourceGeneration.New);
        }
    }
}
