/*
 * A viewer-navigation state that holds a ToggleCornersTool for as long as the state lives and
 * passes cleanup on to it through IToolState.
 */
using Quaneren.CadShotVision.Tools.Corners;
using Quaneren.CadShotVision.Tools.Points;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.CadShotVision.Presentation.States
{
    /// <summary>
    /// A state handler which allows the user to modify corners
    /// </summary>
    public class ToggleCorners : ViewerNavigation, IToolState
    {
		#region Properties

        public ToggleCornersTool Tool { get; }

		#endregion Properties

		#region Construction

        public ToggleCorners(ToggleCornersTool tool)
        {
	        Tool = tool;
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// Runs through IToolState when this state is cleaned up; it calls the tool's Cleanup and
        /// skips the call when no tool was given.
        /// </summary>
        public void CleanupTool()
        {
	        Tool?.Cleanup();
        }

        #endregion Methods
    }
}
