/*
 * Finishes an interactive rotation of the selected patterns about a shared center when either Alt
 * key or the left mouse button is released. Execute acts only in the RotatePatternsAboutCenter
 * state. A zero angle just tears down the drag. Otherwise both this editor and the nest editor
 * enter CommittingChanges, each selected pattern is rebuilt with a rotated location and angle, and
 * ReplacePatterns applies the change with a report. Two handlers, attached before the replacement,
 * each detach themselves on completion: one ends bitmap rendering and sets None, the other returns
 * the nest editor to None.
 */
extern alias PresentationPattern;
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
using RotateAbout = PresentationPattern::Quaneren.Presentation.Pattern.Tools.Actions.RotateAbout;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class CommitRotatedPatternsAboutCenter : Action
    {
        public CommitRotatedPatternsAboutCenter(IEditor editor)
            : base(editor)
        { }

        public override string Id => "CommitRotatedPatternsAboutCenter";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Releasing an Alt key ends the rotation just as a mouse release does; the last
                // profile catches a left release made while an Alt modifier is still held.
                yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left,
                    new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Turns the pattern rigidly with the group: its location is rotated about center and its
        /// own rotation grows by the same angle. The summed angle goes through ConstrainAngle
        /// before use.
        /// </summary>
        public static Pattern RotatePattern(Pattern pattern, Point2d center, double rotation)
        {
            var rotated = pattern.Rotation + rotation;
            var constrained = DoubleExtensions.ConstrainAngle(rotated, true);

            var rotationalCenter = pattern.Location.RotateAbout(center, rotation);

            var virtualPattern = pattern.With(location: rotationalCenter, rotation: constrained);

            return virtualPattern;
        }

        /// <summary>
        /// Any nonzero angle, however small, counts as a rotation; only an exact zero skips the
        /// commit.
        /// </summary>
        private static bool HasRotation(States.RotatePatternsAboutCenter state) =>
            Math.Abs(state.Angle) > 0;

        /// <summary>
        /// Stops the bitmap rendering used during the drag, resets tracked input points and sets
        /// None before refreshing the pattern info tip.
        /// </summary>
        private void CleanupState()
        {
            Canvas.EndBitmapRendering();
            InputEventManager.ResetPointsToTracked();
            CurrentState = new None();

            Run<RenewPatternInfoTip>();
        }

        private void Editor_ChangesCompleted(object sender, EventArgs e)
        {
            // Detaches first so cleanup runs once per commit rather than again on later
            // completions.
            ChangesCompleted -= Editor_ChangesCompleted;
            CleanupState();
        }

        private void NestEditor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // Completions raised while the nest editor is in another state are ignored, and the
            // subscription stays until the commit this action started finishes.
            if (!(NestEditor.CurrentState is CommittingChanges))
            {
                return;
            }

            NestEditor.ChangesCompleted -= NestEditor_ChangesCompleted;
            NestEditor.CurrentState = new None();
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.RotatePatternsAboutCenter state))
            {
                return;
            }

            if (!HasRotation(state))
            {
                CleanupState();
                return;
            }

            // Marking both editors as committing before ReplacePatterns lets the nest editor's
            // handler recognise its own commit.
            CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();

            // The report records these pre-rotation patterns, together with the center and angle.
            var oldPatterns = Patterns.Selected.ToReadOnly();
            var newPatterns = Patterns.Selected
                .Select(p => RotatePattern(p, state.Center, state.Angle))
                .ToReadOnly();

            var report = new CommitRotatedPatternsAboutCenterReport(
                oldPatterns, state.Center, state.Angle);

            // Handlers are attached before ReplacePatterns, so a completion raised during that
            // call is still received.
            ChangesCompleted += Editor_ChangesCompleted;
            NestEditor.ChangesCompleted += NestEditor_ChangesCompleted;

            ReplacePatterns(oldPatterns, newPatterns, report,
                Core.Rendering.GeometryResourceGeneration.New);
        }
    }
}
