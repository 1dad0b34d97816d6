/*
 * Keyboard commands that rotate the pattern's interactive entities by a fixed angle, either about
 * one shared pivot or each about itself. Each sealed subclass supplies only an angle, a pivot mode
 * and its key bindings; the abstract base does the rest. Execute picks the entities and converts
 * the angle to radians. GetRotatedEntities builds the rotated copies and an undo report.
 * ReplaceEntities then swaps the copies in, so the rotation is one undoable step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Properties;
using Key = System.Windows.Input.Key;
using RotateAbout = Quaneren.Presentation.Pattern.Tools.Actions.RotateAbout;

namespace Quaneren.Presentation.Pattern.Actions
{
    /// <summary>
    /// Abstract base for the rotate commands; subclasses override Degrees and RotateAbout, while
    /// Execute is sealed so every subclass rotates the same way.
    /// </summary>
    public abstract class RotateEntities : Action
    {
        protected RotateEntities(IEditor editor)
            : base(editor, false) { }

        /// <summary>
        /// Returns rotated copies of oldEntities together with the report that describes the
        /// change; radians must already be converted, while the report still receives Degrees.
        /// </summary>
        private (ReadOnlyCollection<Entity> Entities, OperationReport Report) GetRotatedEntities(ReadOnlyCollection<Entity> oldEntities, double radians)
        {
            switch (RotateAbout)
            {
                case RotateAbout.Bounds:
                    // The photo's rotation is read before anything changes, so both delegates in
                    // the report below work from the pre-rotation value.
                    var photoRotation = BackgroundPhotoEditor.Rotation;

                    // When an image is loaded and the setting to rotate it is on, the pivot is the
                    // photo's location; otherwise it is the center of the box that bounds all the
                    // given entities.
                    var controlPoint = BackgroundPhotoEditor.HasImage && EditingSource.SettingsSource.PatternEditorSettings.IsRotatingBackgroundImageInRotateAction
                        ? EditingSource.EditablePattern.BackgroundPhoto.Location
                        : new RectangularBounds(oldEntities).Center;

                    // The image displacement is added in both cases, so the pivot is shifted even
                    // when it comes from the entity bounds.
                    var center = controlPoint + BackgroundPhotoEditor.ImageDisplacement;

                    // Every entity is rotated about the same center, so the group turns as one
                    // rigid shape.
                    var entities = oldEntities.Select(p => CommitRotatedEntitiesAboutCenter.RotateEntity(p, center, radians)).ToReadOnly();

                    // The two delegates are built only when the image is rotated along with the
                    // entities, and are null otherwise: the first sets the photo back to its
                    // captured rotation, the second sets it to that rotation minus radians.
                    // Example: a captured rotation of 0 and a +45 degree turn (about 0.785 rad)
                    // give -0.785.
                    OperationReport report = new CommitRotatedEntitiesAboutCenterReport(oldEntities, center, Degrees, BackgroundPhotoEditor.HasImage && EditingSource.SettingsSource.PatternEditorSettings.IsRotatingBackgroundImageInRotateAction ? () => BackgroundPhotoEditor.RotateImage(photoRotation, false) : (System.Action) null, BackgroundPhotoEditor.HasImage && EditingSource.SettingsSource.PatternEditorSettings.IsRotatingBackgroundImageInRotateAction ? () => BackgroundPhotoEditor.RotateImage(photoRotation - radians, false) : (System.Action) null);

                    return (entities, report);
                case RotateAbout.Element:
                    // Here no shared center is computed: each entity is rotated by a call that
                    // receives only the entity and the angle, so the background photo is left
                    // alone.
                    entities = oldEntities.Select(c => CommitRotatedEntitiesAboutCentroid.RotateEntity(c, radians)).ToReadOnly();
                    report = new CommitRotatedEntitiesAboutCentroidReport(oldEntities, Degrees);

                    return (entities, report);
                default:
                    // Reached only if RotateAbout returns a value other than Bounds or Element.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Signed angle in degrees: positive for the Ccw subclasses and negative for the Cw ones.
        /// </summary>
        protected abstract double Degrees { get; }

        protected abstract RotateAbout RotateAbout { get; }

        /// <summary>
        /// Does nothing while busy or when there are no interactive entities, so the bounds
        /// computed later never come from an empty collection.
        /// </summary>
        public sealed override void Execute(ProfileData data)
        {
            if (IsBusy || !EntityVisuals.Interactive.Any())
            {
                return;
            }

            // The selected interactive entities are rotated when any exist; otherwise every
            // interactive entity is rotated.
            var oldEntities = (EntityVisuals.SelectedInteractive.Any() ? EntityVisuals.SelectedInteractive : EntityVisuals.Interactive).ToReadOnly();
            // For example, Degrees = -90 becomes about -1.571 radians.
            var result = GetRotatedEntities(oldEntities, Degrees.ToRadians());

            var entities = result.Entities;
            var report = result.Report;

            ReplaceEntities(oldEntities, entities, report, false, true);
        }
    }

    /// <summary>
    /// Rotates 45 degrees counter-clockwise about the shared pivot.
    /// </summary>
    public sealed class RotateEntities45CcwAboutCenter : RotateEntities
    {
        public RotateEntities45CcwAboutCenter(IEditor editor)
            : base(editor) { }

        public override string Id => nameof(RotateEntities45CcwAboutCenter);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Bound to the Down key together with the listed Alt keys.
                yield return new ModifierKeyProfile(Id, Key.Down, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
        }

        protected override double Degrees => 45;

        protected override RotateAbout RotateAbout => RotateAbout.Bounds;
    }

    public sealed class RotateEntities45CcwAboutCentroid : RotateEntities
    {
        public RotateEntities45CcwAboutCentroid(IEditor editor)
            : base(editor) { }

        public override string Id => nameof(RotateEntities45CcwAboutCentroid);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                // Left and right Alt+Shift are listed as separate profiles, each naming the two
                // keys that must be combined with Down.
                yield return new ModifierKeyProfile(Id, Key.Down, KeyState.Down, false, new[] { Key.LeftAlt, Key.LeftShift }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.Down, KeyState.Down, false, new[] { Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);
            }
		}

		protected override double Degrees => 45;

		protected override RotateAbout RotateAbout => RotateAbout.Element;
	}

    public sealed class RotateEntities45CwAboutCenter : RotateEntities
    {
        public RotateEntities45CwAboutCenter(IEditor editor)
            : base(editor) { }

        public override string Id => nameof(RotateEntities45CwAboutCenter);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.Up, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
		}

		/// <summary>
		/// The negative sign turns the rotation clockwise; the pivot choice is the same as in the
		/// counter-clockwise Bounds variant.
		/// </summary>
		protected override double Degrees => -45;

		protected override RotateAbout RotateAbout => RotateAbout.Bounds;
	}

    public sealed class RotateEntities45CwAboutCentroid : RotateEntities
    {
        public RotateEntities45CwAboutCentroid(IEditor editor)
            : base(editor) { }

        public override string Id => nameof(RotateEntities45CwAboutCentroid);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.Up, KeyState.Down, false, new[] { Key.LeftAlt, Key.LeftShift }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.Up, KeyState.Down, false, new[] { Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);
            }
		}

		protected override double Degrees => -45;

		protected override RotateAbout RotateAbout => RotateAbout.Element;
	}

    public sealed class RotateEntities90CcwAboutCenter : RotateEntities
    {
        public RotateEntities90CcwAboutCenter(IEditor editor)
            : base(editor) { }

        public override string Id => nameof(RotateEntities90CcwAboutCenter);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.Left, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
		}

		protected override double Degrees => 90;

		protected override RotateAbout RotateAbout => RotateAbout.Bounds;
	}

    public sealed class RotateEntities90CcwAboutCentroid : RotateEntities
    {
        public RotateEntities90CcwAboutCentroid(IEditor editor)
            : base(editor) { }

        public override string Id => nameof(RotateEntities90CcwAboutCentroid);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.Left, KeyState.Down, false, new[] { Key.LeftAlt, Key.LeftShift }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.Left, KeyState.Down, false, new[] { Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);
            }
		}

		protected override double Degrees => 90;

		protected override RotateAbout RotateAbout => RotateAbout.Element;
	}

    public sealed class RotateEntities90CwAboutCenter : RotateEntities
    {
        public RotateEntities90CwAboutCenter(IEditor editor)
            : base(editor) { }

        public override string Id => nameof(RotateEntities90CwAboutCenter);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.Right, KeyState.Down, false, new[] { Key.LeftAlt, Key.RightAlt }, ModifierKeyState.One);
            }
		}

		protected override double Degrees => -90;

		protected override RotateAbout RotateAbout => RotateAbout.Bounds;
	}

    public sealed class RotateEntities90CwAboutCentroid : RotateEntities
    {
        public RotateEntities90CwAboutCentroid(IEditor editor)
            : base(editor) { }

        public override string Id => nameof(RotateEntities90CwAboutCentroid);

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new ModifierKeyProfile(Id, Key.Right, KeyState.Down, false, new[] { Key.LeftAlt, Key.LeftShift }, ModifierKeyState.Two);
                yield return new ModifierKeyProfile(Id, Key.Right, KeyState.Down, false, new[] { Key.RightAlt, Key.RightShift }, ModifierKeyState.Two);
            }
		}

		protected override double Degrees => -90;

		protected override RotateAbout RotateAbout => RotateAbout.Element;
	}
}
