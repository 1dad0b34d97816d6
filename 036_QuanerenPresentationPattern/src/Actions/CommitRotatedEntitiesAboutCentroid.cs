/*
 * Commits a rotation about the centroid when Alt or Shift is released, or when the left button
 * comes up with or without Shift+Alt on one side. It acts only in the RotateEntitiesAboutCentroid
 * state. It first removes the rotation visual. A zero angle counts as a cancel, which restores
 * entity visibility and resets the state. Any other angle replaces each entity with a rotated copy
 * and records a report for undo.
 */
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Quaneren.Presentation.Pattern.Actions
{

    public sealed class CommitRotatedEntitiesAboutCentroid : Action
    {
        public CommitRotatedEntitiesAboutCentroid(IEditor editor)
            : base(editor)
        {
        }

        public override String Id => $"{nameof(CommitRotatedEntitiesAboutCentroid)}";

        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new KeyProfile(Id, Key.LeftAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.LeftShift, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightAlt, KeyState.Up, false);
                yield return new KeyProfile(Id, Key.RightShift, KeyState.Up, false);

                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new Key[] { Key.LeftShift, Key.LeftAlt }, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left, new Key[] { Key.RightShift, Key.RightAlt }, ModifierKeyState.Two);
            }
        }

        /// <summary>
        /// The centroid is the center of the entity's bounds from RotateEntityUtilities. The
        /// rotation itself is delegated to CommitRotatedEntitiesAboutCenter, so both commit paths
        /// rotate an entity the same way.
        /// </summary>
        public static Entity RotateEntity(Entity entity, Double rotation)
        {
            var bounds = RotateEntityUtilities.GetBounds(entity);
            return CommitRotatedEntitiesAboutCenter.RotateEntity(entity, bounds.Center, rotation);
        }

        /// <summary>
        /// Any nonzero angle counts as a rotation, whether positive or negative.
        /// </summary>
        static Boolean HasRotation(States.RotateEntitiesAboutCentroid state)
            => Math.Abs(state.Angle) > 0.0;

        void CleanupState()
        {
            Canvas.EndBitmapRendering();
            // If the left button is still down, the state becomes OperationCanceled so the rest of
            // that press starts nothing new.
            CurrentState = Mouse.LeftButton != MouseButtonState.Pressed
                      ? new Core.Editors.States.None()
                      : new OperationCanceled(false);

            if (!(CurrentState is OperationCanceled))
            {
                // The selection detection is queued rather than run immediately, and only when the
                // operation was not canceled.
                Canvas.QueueDispatch(() => this.SelectionAssistant.Detect());
            }
        }

        public override void Execute(ProfileData data)
        {
            if (!(CurrentState is States.RotateEntitiesAboutCentroid state)) return;

            // The overlay is removed on both paths, so it never outlives the state.
            Canvas.RemoveRenderDescriptions(state.RotationVisual.AllRenderDescriptions, true);

            // Return on the same point to cancel the rotation operation
            if (!HasRotation(state))
            {
                // The parts hidden during rotation are shown again, because the entities
                // themselves stay unchanged.
                ChangeVisibilityOfEntityParts(state.Entities, EntityParts.All, true);
                CleanupState();
                return;
            }

            // The old list is snapshotted before the rotated copies are built, so ReplaceEntities
            // and the report both see the entities as they were before the change.
            var oldEntities = state.Entities.ToReadOnly();
            var newEntities = state.Entities.Select(p => RotateEntity(p, state.Angle)).ToReadOnly();
            var report = new CommitRotatedEntitiesAboutCentroidReport(oldEntities, state.Angle);

            ReplaceEntities(oldEntities, newEntities, report);

            // Execute accepts a null data argument, so the handled flag is set only when input
            // data exists.
            if (data != null)
                data.IsHandled = true;
        }
    }
}
