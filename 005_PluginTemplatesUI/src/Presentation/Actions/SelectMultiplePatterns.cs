/*
 * Toggles the selection of the first pattern the hit tester reports, with a SelectPatternsReport
 * describing it. It runs only with a canvas and while hovering on a pattern, and does nothing when
 * no pattern is hit.
 */
using System.Linq;
using System.Windows;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Rendering;
using Plugin.Templates.UI.Presentation.Actions.Reports;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class SelectMultiplePatterns : Action
    {
        public SelectMultiplePatterns(IEditor editor) : base(editor)
        {
        }

        public override string Id => "SelectMultiple";

        public override void Execute(ProfileData data)
        {
            if (Canvas == null || !(CurrentState is HoveringOnPattern))
            {
                return;
            }

            var pattern = HitTester.HitTestedPatterns.FirstOrDefault();

            if (pattern == null)
            {
                return;
            }

            // A one-element array, because both the toggle and the report take a collection.
            var patterns = new[] {pattern};
            var report = new SelectPatternsReport(patterns);
            TogglePatternSelectionState(patterns, report);
        }
    }
}
