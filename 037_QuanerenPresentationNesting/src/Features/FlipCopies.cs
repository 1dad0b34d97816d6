/*
 * Toggles or clears the mirror flags of selected copies and commits the results as a copy
 * replacement with a report. Both public methods return early when the editor is busy or the
 * selection is empty. They then set the committing state, build replacement copies through
 * FlipCopy in the input's order, and hand the old and new lists to ReplaceCopies.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Nesting.Properties;

namespace Quaneren.Presentation.Nesting.Features
{
    public class FlipCopies : Feature
    {
        public FlipCopies(IEditor editor)
            : base(editor)
        {
        }

        static Copy FlipCopy(Copy copy, Axis axis)
        {
            // Toggles one axis bit. Flip = X with axis Y gives X|Y, and Flip = X|Y with axis X
            // gives Y.
            var flip = copy.Flip.HasFlag(axis) ? copy.Flip & ~axis : copy.Flip | axis;
            return copy.WithFlip(flip);
        }

        public void Flip(IEnumerable<Copy> copies, Axis axis)
        {
            if(IsBusy)
                return;

            // Materialized once, so the count check, the flipping and the report all see the same
            // sequence.
            var copiesList = copies.ToReadOnly();
            if (copiesList.Count == 0)
                return;

            CurrentState = new CommittingChanges();

            var flippedCopies = copiesList.Select(c => FlipCopy(c, axis)).ToReadOnly();
            var report = new FlipCopiesReport(copiesList, axis);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceCopies(copiesList, flippedCopies, report);
        }

        public void ResetFlip(IEnumerable<Copy> copies)
        {
            if (IsBusy)
                return;

            var copiesList = copies.ToReadOnly();
            if (copiesList.Count == 0)
                return;

            CurrentState = new CommittingChanges();

            // Passing the copy's own flags makes HasFlag true, so every set bit is cleared; a copy
            // with no flags stays as it is.
            var flippedCopies = copiesList.Select(c => FlipCopy(c, c.Flip)).ToReadOnly();
            var report = new ResetCopyFlipReport(copiesList);
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            ReplaceCopies(copiesList, flippedCopies, report);
        }
    }
}
