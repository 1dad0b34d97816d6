/*
 * Handles a plain left click, on mouse down and on mouse up, only while no transform is active. It
 * hit-tests the click point and keeps the first copy found. It returns early when no known copy is
 * hit or when that copy is already the sole selection. Otherwise the hit copy becomes selected: it
 * is toggled when nothing was selected, and it replaces the selection otherwise.
 */
using Quaneren.Core;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ACMDN = Quaneren.Core.Nesting;
using AUMX = Quaneren.Presentation.Core;

namespace Quaneren.Presentation.Nesting.Actions
{
    public class SelectCopy : Action
    {
        public SelectCopy(IEditor editor) : base(editor)
        {
        }

        public override String Id => "SelectCopy";

        public override IEnumerable<AUMX.Inputs.Profile> Profiles
        {
            get
            {
                // Two profiles reach Execute: a left mouse down with the right button released,
                // and a left mouse up.
                yield return new MouseProfile(Id, MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new MouseProfile(Id, MouseEvent.MouseUp, MouseButton.Left);
            }
        }

        public override void Execute(AUMX.Inputs.ProfileData data)
        {
            if (CurrentState is None == false) // nothing to do, because we're transforming
            {
                return;
            }

            CanvasStatistics?.HitTest.Start();
            // SelectedCopy is shared editor state and is overwritten even when the click hits
            // nothing.
            SelectedCopy = HitTester.Test(InputEventManager.ClickPoint).FirstOrDefault();
            CanvasStatistics?.HitTest.Stop();

            if (SelectedCopy is null || CurrentCopies.ContainsKey(SelectedCopy) == false)
            {
                return;
            }

            var isCopySelected = CurrentCopies[SelectedCopy].IsSelected;

            // Clicking the only selected copy changes nothing.
            if (isCopySelected && CurrentCopies.Selected.Count == 1)
            {
                return;
            }

            // With several copies selected, a mouse down on one of them returns here, but the
            // following mouse up continues and narrows the selection to that single copy.
            if (isCopySelected && data.Profile is MouseProfile mouseProfile && mouseProfile.MouseEvent == MouseEvent.MouseDown)
            {
                // skip deselecting when clicking on a selected copy when multiple copies are selected
                return;
            }

            var copiesToSelect = new[] { SelectedCopy };
            var report = SelectCopiesReport.SelectCopies(copiesToSelect);

            // With no selection, toggling the unselected hit copy selects it.
            if (CurrentCopies.Selected.Count == 0)
            {
                ToggleCopySelectionState(copiesToSelect, report);
            }
            else
            {
                // select only and without adding the previously selected copies to the one which is about to
                // be selected
                SelectCopies(copiesToSelect, report);
            }
        }
    }
}
