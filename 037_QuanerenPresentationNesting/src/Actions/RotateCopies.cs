/*
 * Rotates the editor's selected copies by a fixed angle and commits the result as one replacement
 * with a report. The pivot is either the center of the selection's combined bounds or, in centroid
 * mode, a per-copy rotation that takes no shared point. Execute checks the state and selection,
 * converts the subclass's degrees to radians, and calls GetNewCopies. That method rotates each
 * copy the rotation manager permits and constrains every copy to the nest bounds. If no copy was
 * rotated, nothing is committed. Otherwise the state becomes CommittingChanges, a completion
 * handler is attached, and ReplaceCopies swaps the copies. Eight sealed subclasses each supply
 * only an angle, a pivot mode and a key binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.States;

namespace Quaneren.Presentation.Nesting.Actions
{
    public abstract class RotateCopies : Action
    {
        protected RotateCopies(IEditor editor) : base(editor)
        {
        }

        protected abstract double Degrees { get; }

        protected abstract RotateAbout RotateAbout { get; }

        /// <summary>
        /// Builds the replacement set in selection order, with one output copy per selected copy.
        /// It returns true only if at least one copy was actually rotated. The center argument is
        /// used only in Center mode.
        /// </summary>
        private bool GetNewCopies(RotateAbout about, Point2d center, double radians,
            out ReadOnlyCollection<Copy> newCopies)
        {
            var newCopiesCollide = false;
            var rotatedCopies = new List<Copy>();

            foreach (var copy in CurrentCopies.Selected)
            {
                // A copy the rotation manager refuses to rotate is carried over unchanged, so the
                // output list stays the same length as the selection.
                if (!RotationManager.CanRotateCopyBy(copy, AlignmentManager, radians))
                {
                    rotatedCopies.Add(copy);
                    continue;
                }

                switch (about)
                {
                    case RotateAbout.Center:
                        // This flag becomes true as soon as any copy is rotated. It is what tells
                        // Execute whether there is anything to commit.
                        newCopiesCollide = true;
                        rotatedCopies.Add(CommitRotatedCopiesAboutCenter.RotateCopy(copy, center, radians));
                        break;

                    case RotateAbout.Centroid:
                        newCopiesCollide = true;
                        rotatedCopies.Add(CommitRotatedCopiesAboutCentroid.RotateCopy(copy, radians));
                        break;

                    default: throw new ArgumentOutOfRangeException(nameof(about), about, null);
                }
            }
            
            // All copies, including the unrotated ones, are constrained to the nest bounds with
            // edge spacing, so a rotation cannot leave a copy outside the material.
            var materialBounds = GetNestBoundsWithEdgeSpacing();
            newCopies = rotatedCopies.Select(c => NestHelpers.CopyConstrainedToMaterialBounds(materialBounds, c)).ToReadOnly();
            return newCopiesCollide;
        }

        public sealed override void Execute(ProfileData data)
        {
            // Rotation runs only from the None or SelectingMultipleCopies states, and only with a
            // non-empty selection. The selection check also guarantees that Aggregate below has at
            // least one element.
            if (!(CurrentState is None || CurrentState is SelectingMultipleCopies) ||
                CurrentCopies.Selected.Count == 0)
            {
                return;
            }

            // For example, -90 degrees becomes -π/2 radians.
            var converted = Quaneren.Core.Mathematics.CallabexMath.ToRadians(Degrees);
            // This snapshot of the selection is taken before anything changes. It is the set that
            // ReplaceCopies removes and the set the report records.
            var origNewCopies =
                CurrentCopies.Selected.ToReadOnly();
            ReadOnlyCollection<Copy> newCopies;
            switch (RotateAbout)
            {
                case RotateAbout.Center:
                    // The pivot is the center of the union of all selected bounds. For example,
                    // bounds (0,0)-(2,2) and (4,0)-(6,2) combine to (0,0)-(6,2), giving center
                    // (3,1).
                    var center = CurrentCopies.Selected.Select(c => c.GetBounds()).Aggregate((b1, b2) => b1.Combine(b2)).Center;
                    if (!GetNewCopies(RotateAbout, center, converted, out newCopies))
                        return;

                    var aboutCenter = new CommitRotatedCopiesAboutCenterReport(origNewCopies, center, Degrees);
                    // The state is set and the completion handler subscribed before ReplaceCopies,
                    // so both are in place whenever the change completes.
                    CurrentState = new CommittingChanges();
                    ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
                    ReplaceCopies(origNewCopies, newCopies, aboutCenter);
                    break;

                case RotateAbout.Centroid:
                    // Point2d.Zero is only a filler argument, because the Centroid branch of
                    // GetNewCopies never reads center.
                    if (!GetNewCopies(RotateAbout, Point2d.Zero, converted, out newCopies))
                        return;

                    var aboutCentroid = new CommitRotatedCopiesAboutCentroidReport(origNewCopies, Degrees);
                    CurrentState = new CommittingChanges();
                    ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
                    ReplaceCopies(origNewCopies, newCopies, aboutCentroid);
                    break;

                default: throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Each subclass only fixes the angle, the pivot mode and the key binding. All of the rotation
    /// logic is inherited.
    /// </summary>
    public sealed class RotateCopies45CwAboutCentroid : RotateCopies
    {
        public RotateCopies45CwAboutCentroid(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RotateCopies45CwAboutCentroid";

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                // The Centroid variants list both Alt and Shift keys with ModifierKeyState.Two,
                // while the Center variants list only Alt keys with ModifierKeyState.One. The two
                // families therefore share the arrow keys but differ in their modifiers.
                yield return new ModifierKeyProfile(Id,
                    Key.Up,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift },
                    ModifierKeyState.Two);
            }
        }

        /// <summary>
        /// A negative angle here pairs with the Up key, and +45 on the Down key gives the opposite
        /// turn.
        /// </summary>
        protected override double Degrees => -45;

        protected override RotateAbout RotateAbout => RotateAbout.Centroid;
    }
    public sealed class RotateCopies90CcwAboutCentroid : RotateCopies
    {
        public RotateCopies90CcwAboutCentroid(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RotateCopies90CcwAboutCentroid";

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                    Key.Left,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift },
                    ModifierKeyState.Two);
            }
        }

        /// <summary>
        /// The Left and Right arrows carry +90 and -90 in both families, so they always turn in
        /// opposite directions.
        /// </summary>
        protected override double Degrees => 90;

        protected override RotateAbout RotateAbout => RotateAbout.Centroid;
    }

    public sealed class RotateCopies90CwAboutCentroid : RotateCopies
    {
        public RotateCopies90CwAboutCentroid(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RotateCopies90CwAboutCentroid";

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                    Key.Right,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift },
                    ModifierKeyState.Two);
            }
        }

        protected override double Degrees => -90;

        protected override RotateAbout RotateAbout => RotateAbout.Centroid;
    }

    public sealed class RotateCopies45CcwAboutCentroid : RotateCopies
    {
        public RotateCopies45CcwAboutCentroid(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RotateCopies45CcwAboutCentroid";

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                    Key.Down,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftAlt, Key.RightAlt, Key.LeftShift, Key.RightShift },
                    ModifierKeyState.Two);
            }
        }

        protected override double Degrees => 45;

        protected override RotateAbout RotateAbout => RotateAbout.Centroid;
    }

    public sealed class RotateCopies45CcwAboutCenter : RotateCopies
    {
        public RotateCopies45CcwAboutCenter(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RotateCopies45CcwAboutCenter";

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                    Key.Down,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftAlt, Key.RightAlt },
                    ModifierKeyState.One);
            }
        }

        protected override double Degrees => 45;

        /// <summary>
        /// This mode rotates the whole selection about the center of its combined bounds, not each
        /// copy about its own position.
        /// </summary>
        protected override RotateAbout RotateAbout => RotateAbout.Center;
    }


    public sealed class RotateCopies90CcwAboutCenter : RotateCopies
    {
        public RotateCopies90CcwAboutCenter(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RotateCopies90CcwAboutCenter";

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                    Key.Left,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftAlt, Key.RightAlt },
                    ModifierKeyState.One);
            }
        }

        protected override double Degrees => 90;

        protected override RotateAbout RotateAbout => RotateAbout.Center;
    }

    public sealed class RotateCopies90CwAboutCenter : RotateCopies
    {
        public RotateCopies90CwAboutCenter(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RotateCopies90CwAboutCenter";

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                    Key.Right,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftAlt, Key.RightAlt },
                    ModifierKeyState.One);
            }
        }

        protected override double Degrees => -90;

        protected override RotateAbout RotateAbout => RotateAbout.Center;
    }
    public sealed class RotateCopies45CwAboutCenter : RotateCopies
    {
        public RotateCopies45CwAboutCenter(IEditor editor) : base(editor)
        {
        }

        public override string Id => "RotateCopies45CwAboutCenter";

        public override System.Collections.Generic.IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id,
                    Key.Up,
                    KeyState.Down,
                    false,
                    new[] { Key.LeftAlt, Key.RightAlt },
                    ModifierKeyState.One);
            }
        }

        protected override double Degrees => -45;

        protected override RotateAbout RotateAbout => RotateAbout.Center;
    }

}
