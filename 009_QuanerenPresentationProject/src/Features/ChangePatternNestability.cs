/*
 * Reports whether given patterns all allow nesting, all forbid it, or differ, and applies one
 * nesting flag to a set of patterns. SetNestability puts this feature and the nest editor into a
 * committing state, subscribes handlers that restore their none state once changes complete, and
 * passes the originals, flag-changed copies and a report to ReplacePatterns.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Project.Features
{
    public class ChangePatternNestability : Feature
    {
        public ChangePatternNestability(IEditor editor)
            : base(editor)
        {

        }
        public bool? GetNestability(IEnumerable<Pattern> patterns)
        {
            var patternList = patterns as IList<Pattern> ?? patterns.ToList();
            // Example: flags true, true give true; false, false give false; true, false give null.
            // An empty sequence gives true, because All holds on no elements.
            return patternList.All(p => p.AllowNesting == true)
                ? true
                : patternList.All(p => p.AllowNesting == false)
                    ? false
                    : (bool?)null;
        }

        public void SetNestability(IEnumerable<Pattern> patterns, bool allowNesting)
        {
            // The request is dropped without effect while this feature or the nest editor is busy.
            if (IsBusy || NestEditor.IsBusy) return;

            CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();

            var originalPatterns = patterns.ToReadOnly();
            var modifiedPatterns = originalPatterns.Select(p => p.With(allowNesting: allowNesting)).ToReadOnly();

            var report = new ChangePatternNestabilityReport(originalPatterns, allowNesting);

            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

            ReplacePatterns(originalPatterns, modifiedPatterns, report);
        }


    }


}
