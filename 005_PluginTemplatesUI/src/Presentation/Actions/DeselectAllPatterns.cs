/*
 * Clears the whole pattern selection for an input profile. The selected patterns and a report
 * listing them go to TogglePatternSelectionState.
 */
using System.Windows;
using System.Windows.Input;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.Actions.Reports;
using Plugin.Templates.UI.Properties;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class DeselectAllPatterns : Action
    {
        public DeselectAllPatterns(IEditor editor) : base(editor) {}

        public override string Id => "DeselectAll";

        public override void Execute(ProfileData data)
        {
            // The cast gives null for input that is not a key event, and then the Handled test is
            // skipped.
            var args = data.EventArgs as KeyEventArgs;
            // Stop when there is no canvas, a key handler already took the event, or the editor is
            // neither idle nor hovering on a pattern.
            if (Canvas == null 
                || (args != null && args.Handled) 
                || (!(CurrentState is HoveringOnPattern) && !(CurrentState is None)))
            {
                return;
            }

            if (Patterns.Selected.Count == 0)
            {
                return;
            }

            // The status goes back to the ready message before the selection is toggled off.
            Status = Resources.Ready;
            TogglePatternSelectionState(Patterns.Selected, new DeselectAllPatternsReport(Patterns.Selected));
        }
    }
}
