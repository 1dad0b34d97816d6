/*
 * Scrolls the plotted nest left through the editor, but only when a canvas exists and the view is
 * in Scrollable mode.
 */
using Quaneren.Presentation.Core.Data;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Inputs;
using System.Collections.Generic;

namespace Quaneren.Presentation.Plotting.Actions
{
    /// <summary>
    /// Establishes a profile for scrolling left through the plotted nest.
    /// </summary>
    public class ScrollLeft : Action
    {
        #region Constructor
        public ScrollLeft(IPlottingView editor) : base(editor) { }
        #endregion


        public override string Id => "ScrollLeft";
        /// <summary>
        /// Takes the input profiles of the "ZoomOut" action and gives them this action's Id, so the
        /// same gesture scrolls left here.
        /// </summary>
        public override IEnumerable<Profile> Profiles => StandardActionInputs
                                                        .GetProfilesWithNewId("ZoomOut", Id);


        public override void Execute(ProfileData data)
        {
            // Outside Scrollable mode, or with no canvas, the input is ignored.
            if (Editor.Canvas is null ||
                Editor.ViewMode is not PlottingViewMode.Scrollable)
                return;

            Editor.ScrollCanvasLeft();
        }
    }
}
