/*
 * Selects every unselected pattern that can be hit-tested, passing them and a matching report to
 * TogglePatternSelectionState. Nothing happens when there are no patterns, none are unselected,
 * the editor is neither idle nor hovering, or no unselected pattern is hit-testable.
 */
using System.Linq;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.Actions.Reports;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;
using Templates.Engine;
using Plugin.Templates.UI.Extensions;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class SelectAllPatterns : Action
    {
        public SelectAllPatterns(IEditor editor) : base(editor)
        {
        }

        public override string Id => "SelectAll";

        public override void Execute(ProfileData data)
        {
            if (Patterns.Count == 0 || Patterns.Unselected.Count == 0)
            {
                return;
            }

            if (!(CurrentState is None) && !(CurrentState is Hovering))
            {
                return;
            }

            // Only unselected patterns are toggled, so patterns already selected are left alone;
            // patterns that are not hit-testable stay unselected.
            var patternsToToggle = Patterns.Unselected.Where(p => Patterns[p].IsHitTestable)
                .ToReadOnlyCollection();

            if (patternsToToggle.Count == 0)
            {
                return;
            }

            var report = new SelectAllPatternsReport(patternsToToggle);
            TogglePatternSelectionState(patternsToToggle, report);
        }
    }
}
