/*
 * Turns an in-progress rotation of selected copies about their centroid into a committed edit once
 * the left mouse button or a Shift/Alt key is released. Execute runs only in the
 * RotateCopiesAboutCentroid state. It pairs each selected copy that has a nonzero pending rotation
 * with a rotated replacement. It then passes both lists to ReplaceCopies under the
 * CommittingChanges state. The editor state is reset through CleanupState, either at once when
 * nothing rotated or from the ChangesCompleted handler after the replacement finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;
using Quaneren.Presentation.Nesting.States;
using Quaneren.Core.Mathematics;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class CommitRotatedCopiesAboutCentroid : Action
    {
        public CommitRotatedCopiesAboutCentroid(IEditor editor)
            : base(editor)
        {
        }

        public override string Id
        {
            get { return "CommitRotatedCopiesAboutCentroid"; }
        }

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
                // A left release also counts when held modifiers from this Shift/Alt set match the
                // Two modifier state, so releasing the mouse mid-gesture with keys down still
                // commits.
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftShift, Key.LeftAlt, Key.RightShift, Key.RightAlt },
                                                      ModifierKeyState.Two);
                yield break;
            }
        }

        public static Copy RotateCopy(Copy copy, double rotationDelta)
        {
            double newRotation;
            GetRotatedCopyInfo(copy, rotationDelta, out newRotation);
            return copy.WithRotation(newRotation);
        }

        /// <summary>
        /// For a copy mirrored on X or Y the delta is negated before adding, so the visible turn
        /// matches the gesture; e.g. Rotation 10 with delta 30 and Flip X gives 10 + (-30) = -20,
        /// then normalized by ConstrainAngle.
        /// </summary>
        public static void GetRotatedCopyInfo(Copy copy, double rotationDelta, out double newRotation)
        {
            Axis flip = copy.Flip;
            if (flip == Axis.X || flip == Axis.Y)
                rotationDelta = -rotationDelta;
            newRotation = (copy.Rotation + rotationDelta).ConstrainAngle(true);
        }

        private static bool HasRotation(Copy copy, States.RotateCopiesAboutCentroid state)
        {
            // Copies whose pending rotation is exactly zero are left out, so they are not replaced
            // and do not appear in the report.
            return Math.Abs(state.Rotations[copy]) > 0;
        }

        private void CleanupState()
        {
            Canvas.EndBitmapRendering();
            InputEventManager.ResetPointsToTracked();
            // Shift is read live at cleanup time, so a user still holding it goes straight back to
            // multi-selection instead of the idle state.
            CurrentState = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)
                               ? (State)new SelectingMultipleCopies()
                               : new None();
            // copy info tip may be shown prior to rotation even if shift isn't held and would be stuck
            // if we don't renew here
            this.Run<RenewCopyInfoTip>(null);
        }

        private void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            // The handler removes itself so it runs once per commit and does not fire for later,
            // unrelated changes.
            ChangesCompleted -= Editor_ChangesCompleted;
            CleanupState();
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.RotateCopiesAboutCentroid state))
                return;

            var copyMap = (from c in CurrentCopies.Selected
                           where HasRotation(c, state)
                           select c).ToDictionary(c => c, c => RotateCopy(c, state.Rotations[c]));
            // If no selected copy actually rotated, nothing is committed, but the rotation state
            // and bitmap rendering still have to be torn down.
            if (copyMap.Count == 0)
            {
                CleanupState();
                return;
            }

            CurrentState = new CommittingChanges();
            var sourceCopies = copyMap.Keys.ToReadOnly();
            var updatedCopies = copyMap.Values.ToReadOnly();
            
            var report = new CommitRotatedCopiesAboutCentroidReport(copyMap.Keys, 0.0);
            // Subscribing before ReplaceCopies means completion is caught even if the event is
            // raised during that call.
            ChangesCompleted += Editor_ChangesCompleted;
            ReplaceCopies(sourceCopies, updatedCopies, report);
        }
    }

    public class CommitRotatedCopiesAboutCentroidReport : OperationReport
    {
        public CommitRotatedCopiesAboutCentroidReport(IReadOnlyCollection<Copy> copies, double angle)
        {
            SetItems(copies);
            // The angle is formatted to six decimals, so 0.0 becomes "Angle: 0.000000" at the head
            // of the copy list.
            Details = CopyReportHelpers.BuildCopyIdentificationList($"Angle: {angle:F6}", copies);
        }

        public override string Title
        {
            // GetTitle is given both the RotateCopyCentroid and RotateCopiesCentroid resources to
            // choose between.
            get { return GetTitle(Resources.RotateCopyCentroid, Resources.RotateCopiesCentroid); }
        }

        public override string Description
        {
            get { return Resources.CopiesRotatedCentroid; }
        }

        public override string ImageName
        {
            get { return "RotateCCW"; }
        }

        public override string Details { get; }
    }
}
