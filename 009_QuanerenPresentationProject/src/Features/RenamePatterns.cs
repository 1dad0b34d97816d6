/*
 * Reads and sets the name of a group of patterns, either a given list or the current selection.
 * GetName returns the shared name, or an ellipsis placeholder when the names differ. SetName
 * treats that placeholder as "leave names alone" and renames only patterns whose name actually
 * differs. It commits them through the base ReplacePatterns, with both editors held in the
 * committing state until the changes complete.
 */
using System.Collections.Generic;
using System.Linq;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;

namespace Quaneren.Presentation.Project.Features
{
    public class RenamePatterns : Feature
    {
        public RenamePatterns(IEditor editor) : base(editor) { }

        public string GetName(IReadOnlyList<Pattern> patterns)
        {
            var names = patterns.Select(p => p.Name).ToArray();
            // An empty list gives an empty string rather than the ellipsis.
            if (names.Length == 0)
                return "";
            var name = names[0];
            // The comparison is ordinal and case-sensitive, so "Part" and "part" count as
            // different names and give the ellipsis.
            var isCommon = names.Skip(1).All(n => string.CompareOrdinal(name, n) == 0);
            return isCommon ? name : Core.Properties.Resources.Ellipsis;
        }

        public string GetNameOfSelectedPatterns()
        {
            return GetName(Patterns.Selected);
        }

        public void SetName(IReadOnlyList<Pattern> patterns, string name)
        {
            if (IsBusy || NestEditor.IsBusy)
                return;

            // The ellipsis shown for mixed names is never written back as a real name.
            if (patterns.Count == 0 || name == Core.Properties.Resources.Ellipsis)
                return;

            // Patterns that already carry the name are skipped; renaming three patterns where one
            // already has the name commits only two.
            var oldPatterns = patterns.Where(p => string.CompareOrdinal(p.Name, name) != 0).ToReadOnly();
            if (oldPatterns.Count == 0)
                return;

            CurrentState = new CommittingChanges();
            NestEditor.CurrentState = new CommittingChanges();
            var newPatterns = oldPatterns.Select(p => p.With(name: name)).ToReadOnly();
            var report = new RenamePatternsReport(oldPatterns, name);

            ChangesCompleted += RestoreEditorNoneStateAfterCommittedChangesCompleted;
            NestEditor.ChangesCompleted += RestoreNestEditorNoneStateAfterCommittedChangesCompleted;

            ReplacePatterns(oldPatterns,
              newPatterns,
              report,
              GeometryResourceGeneration.New);
        }

        public void SetNameOfSelectedPatterns(string name)
        {
            SetName(Patterns.Selected, name);
        }
    }
}
