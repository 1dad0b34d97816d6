/*
 * Selects every currently unselected pattern as one step. SelectAll takes a snapshot of the
 * unselected set, pairs it with a report and hands both to the undo-redo manager with
 * ToggleSelection as the action. CanSelectAll reports whether the editor is idle and at least one
 * pattern is unselected.
 */
using System.Linq;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Project.Actions;
using Quaneren.Presentation.Project.Properties;

namespace Quaneren.Presentation.Project.Features
{
    public sealed class SelectAllPatterns : Feature
    {
        public SelectAllPatterns(IEditor editor)
            : base(editor)
        {
        }

        #region dynamic interface

        private void ToggleSelection(System.Collections.ObjectModel.ReadOnlyCollection<Quaneren.Core.Pattern> patterns)
        {
            // Rendering is suppressed for each pattern and done once after the loop. Toggling the
            // same fixed snapshot flips exactly those patterns.
            foreach (var p in patterns)
                Patterns[p].ToggleSelectionState(SelectionStateRenderOption.DoNotRender);
            Canvas.Render();
            OnSelectedChanged();
        }

        #endregion

        #region interface

        public bool CanSelectAll()
        {
            return IsIdle && Patterns.Any() && Patterns.Unselected.Any();
        }

        public void SelectAll()
        {
            // The snapshot is taken now, so patterns that become unselected later are not part of
            // this step.
            var set = Patterns.Unselected.ToReadOnly();
            var report = new SelectAllPatternsReport(set);
            UndoRedoManager.Transition(
                set, ToggleSelection, report
            );
        }

        #endregion
    }
}
