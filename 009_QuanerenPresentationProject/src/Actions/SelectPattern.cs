/*
 * Selects the pattern under the pointer on a plain mouse press or a left-button release, but only
 * while the editor is idle. A hit test picks the first pattern at the click point. The code then
 * either leaves the selection alone or changes it with a SelectPatternsReport.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;

namespace Quaneren.Presentation.Project.Actions
{
    public sealed class SelectPattern : Action
    {
        public SelectPattern(IEditor editor)
            : base(editor)
        {
        }

        // INTERFACE: Action
        public override string Id { get; } = nameof(SelectPattern);

        // INTERFACE: Action
        public override IEnumerable<Profile> Profiles
        {
            get
            {
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
            }
        }

        // INTERFACE: Action
        public override void Execute(ProfileData data = null)
        {
            if (!(CurrentState is None))
            {
                return;
            }

            CanvasStatistics?.HitTest.Start();
            SelectedPattern = HitTester.Test(InputEventManager.ClickPoint).FirstOrDefault();
            CanvasStatistics?.HitTest.Stop();

            if (SelectedPattern == null)
            {
                return;
            }

            // Indexing Patterns below needs the key, so hits that the collection does not hold are
            // dropped.
            if (!Patterns.ContainsKey(SelectedPattern))
            {
                return;
            }

            // Clicking the only selected pattern changes nothing. A press on one of several
            // selected patterns is also ignored, keeping the group intact; only the release, or a
            // call with no profile data, goes on to reselect.
            if (Patterns[SelectedPattern].IsSelected)
            {
                if (Patterns.Selected.Count == 1)
                {
                    return;
                }

                if (data?.Profile is MouseProfile mouseProfile &&
                    mouseProfile.MouseEvent == MouseEvent.MouseDown)
                {
                    return;
                }
            }

            var patterns = new[] { SelectedPattern };
            var report = new SelectPatternsReport(patterns);
            // With an empty selection the pattern is toggled in; otherwise SelectPatterns receives
            // it along with the report.
            if (Patterns.Selected.Count == 0)
            {
                TogglePatternSelectionState(patterns, report);
            }
            else
            {
                SelectPatterns(patterns, report);
            }
        }
    }
}
