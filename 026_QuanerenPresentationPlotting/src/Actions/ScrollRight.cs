/*
 * Scrolls the plotted nest right through the editor, but only when a canvas exists and the view is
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
    /// Establishes a profile for scrolling right through the plotted nest.
    /// </summary>
    public class ScrollRight : Action
    {
        #region Constructor
        public ScrollRight(IPlottingView editor) : base(editor) { }
        #endregion


        public override string Id => "ScrollRight";
        /// <summary>
        /// Takes the input profiles of the "ZoomIn" action and gives them this action's Id, so the
        /// same gesture scrolls right here.
        /// </summary>
        public override IEnumerable<Profile> Profiles => StandardActionInputs
                                                        .GetProfilesWithNewId("ZoomIn", Id);


        public override void Execute(ProfileData data)
        {
            // Outside Scrollable mode, or with no canvas, the input is ignored.
            if (Editor.Canvas is null ||
                Editor.ViewMode is not PlottingViewMode.Scrollable)
                return;

            Editor.ScrollCanvasRight();
        }
    }
}
