/*
 * Handles a single-select click on the plotting canvas by hit testing the click point and taking
 * the first copy hit. If that copy is hovered or already marked Recut, its recut flag in the
 * editor's RecutMap is toggled and its hover state is reset. The canvas is re-rendered unless it
 * is missing, nothing was hit, or the copy is neither hovered nor Recut.
 */
using Quaneren.Core.Nesting.Pattern;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Plotting.Recuts;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable IDE0019 // Imposes negative penalty in performance.

namespace Quaneren.Presentation.Plotting.Actions
{
    /// <summary>
    /// Represents performing a left mouse click action, which allows to
    /// set a copy's instance for recutting.
    /// </summary>
    public class MarkCopyForRecut : Action
    {
        public MarkCopyForRecut(IPlottingView editor) : base(editor) { }


        public override string Id => "MarkCopyForRecut";
        /// <summary>
        /// Reuses the input profiles of the "SelectSingle" action under this action's Id, so the
        /// same click gesture triggers it.
        /// </summary>
        public override IEnumerable<Profile> Profiles => StandardActionInputs.GetProfilesWithNewId("SelectSingle", Id);


        public override void Execute(ProfileData data)
        {
            if (Editor.Canvas is null)
                return;

            // HITTEST IS NEEDED, DONT REMOVE THIS CALL.
            // ITS CALLED FOR THE ASYNC USE CASES.
            Editor.CanvasStatistics?.HitTest.Start();
            Copy markedCopy = Editor.HitTester.Test(Editor.InputEventManager.ClickPoint).FirstOrDefault();
            Editor.CanvasStatistics?.HitTest.Stop();

            if (markedCopy is null)
                return;

            // Proceeds only for a hovered copy or one already in the Recut state.
            if (!Editor.Visuals[markedCopy].IsHovered && Editor.Visuals[markedCopy].VisualState != PlottingVisualState.Recut)
                return;

            if (Editor.RecutMap.TryGetValue(markedCopy, out CopyRecut copyRecut))
            {
                // A copy already in Recut gets false (unmarked); any other hovered copy gets true
                // (marked).
                copyRecut.Recut = Editor.Visuals[markedCopy].VisualState != PlottingVisualState.Recut;
                Editor.Visuals[markedCopy].SetHoveredState(Editor.Visuals[markedCopy].VisualState == PlottingVisualState.Finished, false);
            }

            // Also reached when the copy has no RecutMap entry, so the view is redrawn without
            // changing any flag.
            Editor.Canvas.Render();
        }
    }
}
