/*
 * Mirrors a set of patterns about the X or Y axis and commits the result as one replacement. Flip
 * puts this feature and the nest editor into the committing state and builds the flipped copies
 * and a report. It then attaches handlers that restore the idle state once changes complete and
 * passes the old and new lists to the base ReplacePatterns.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Patterns;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Project.Features
{
    public class FlipPatterns : Feature
    {
        public FlipPatterns(IEditor editor) : base(editor) { }

        public void Flip(IEnumerable<Pattern> patterns, Axis axis)
        {
            // Returns without changes while either editor is busy, so no second commit starts on
            // top of one in progress.
            if (IsBusy || NestEditor.IsBusy)
                return;

            // The input is materialised once, so the empty check, the flip and the report all see
            // the same patterns.
            var oldPatterns = patterns.ToReadOnly();
            if (oldPatterns.Count == 0)
                return;

            CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();

            var newPatterns = oldPatterns.Select(p => FlipPattern.Flip(p, axis)).ToList();
            var report = new FlipPatternsReport(oldPatterns, axis);

            // Both restore handlers are attached before ReplacePatterns is called.
            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

            ReplacePatterns(oldPatterns,
              newPatterns.ToReadOnly(),
              report);
        }
    }
}
