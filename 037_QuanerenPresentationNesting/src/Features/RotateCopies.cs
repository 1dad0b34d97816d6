/*
 * Rotates a set of copies in one of three ways: by a relative delta, to an absolute angle, or back
 * to a default angle. Each public method ignores the call while the editor is busy or the list is
 * empty, then sets CommittingChanges and computes the rotated copies. It pulls each copy back
 * inside the nest bounds with edge spacing, subscribes the handler that restores the None state,
 * and hands old and new copies with a RotateCopiesReport to ReplaceCopies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Nesting;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Editors.States;

namespace Quaneren.Presentation.Nesting.Features
{
    public class RotateCopies : Feature
    {
        public RotateCopies(IEditor editor) : base(editor)
        {
        }

        private static Copy RotateCopyBy(Copy copy, double delta)
        {
            // The delta is added to the current rotation, and the sum goes through ConstrainAngle
            // before the new copy is built.
            var newRotation = (copy.Rotation + delta).ConstrainAngle(true);
            return copy.WithRotation(newRotation);
        }

        public void RotateBy(IEnumerable<Copy> copies, double delta)
        {
            if (IsBusy)
                return;

            // The sequence is materialized once, so the count check, the rotation pass and the
            // report all see the same copies.
            var copyList = copies.ToReadOnly();
            if (copyList.Count == 0)
                return;

            CurrentState = new CommittingChanges();

            var materialBounds = GetNestBoundsWithEdgeSpacing();

            // Rotating can push a copy past the material edge, so every rotated copy is
            // constrained to the bounds before the replacement.
            var copiesToReplace = copyList
                .Select(c => RotateCopyBy(c, delta))
                .Select(c => NestHelpers.CopyConstrainedToMaterialBounds(materialBounds, c)).ToReadOnly();

            var report = new RotateCopiesReport(copyList, delta);

            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceCopies(copyList, copiesToReplace, report);
        }

        public void RotateDirect(IEnumerable<Copy> copies, double rotation)
        {
            if (IsBusy)
                return;

            var copyList = copies.ToReadOnly();
            if (copyList.Count == 0)
                return;

            // The tolerance is 0.001: setting 90 on copies at 90.0004 and 89.9996 does nothing,
            // since no copy would change.
            if (copyList.All(c => Math.Abs(c.Rotation - rotation) < 0.001))
                return;

            CurrentState = new CommittingChanges();

            var materialBounds = GetNestBoundsWithEdgeSpacing();

            var copiesToReplace = copyList
                .Select(c => c.WithRotation(rotation))
                .Select(c => NestHelpers.CopyConstrainedToMaterialBounds(materialBounds, c)).ToReadOnly();

            var report = new RotateCopiesReport(copyList, rotation);

            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceCopies(copyList, copiesToReplace, report);
        }

        private Copy ResetCopy(Copy copy)
        {
            // Alignment takes precedence when there is an active alignment layer and an alignment
            // entity for the copy's source; then the angle comes from that entity and the
            // alignment direction. Otherwise the source's initial rotation is used.
            if (AlignmentManager.CurrentAlignmentLayer != null)
            {
                var alignmentEntity = Core.Editors.AlignmentManager.GetAlignmentEntity(copy.Source,
                    AlignmentManager.CurrentAlignmentLayer);
                if (alignmentEntity != null)
                {
                    return copy.WithRotation(Core.Editors.AlignmentManager.GetAlignmentRotation(alignmentEntity,
                        AlignmentManager.AlignmentDirection));
                }
            }

            return copy.WithRotation(InitialCopyRotation.GetInitialCopyRotation(copy.Source));
        }

        public void ResetRotation(IEnumerable<Copy> copies)
        {
            if (IsBusy)
                return;

            var copyList = copies.ToReadOnly();
            if (copyList.Count == 0)
                return;

            CurrentState = new CommittingChanges();

            var materialBounds = GetNestBoundsWithEdgeSpacing();

            var copiesToReplace = copyList
                .Select(ResetCopy)
                .Select(c => NestHelpers.CopyConstrainedToMaterialBounds(materialBounds, c)).ToReadOnly();

            // A delta of 0 makes the report describe a reset rather than a rotation.
            var report = new RotateCopiesReport(copyList, 0);

            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceCopies(copyList, copiesToReplace, report);
        }
    }
}
