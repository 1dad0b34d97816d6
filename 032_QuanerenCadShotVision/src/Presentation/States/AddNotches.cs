/*
 * A viewer-navigation state that carries an AddNotchesTool, exposes it through Tool, and passes
 * cleanup on to that tool through IToolState.
 */
using Quaneren.CadShotVision.Tools.Notches;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.CadShotVision.Presentation.States
{
	/// <summary>
	/// A state handler which allows the user to add notches.
	/// </summary>
	public class AddNotches : ViewerNavigation, IToolState
	{
		#region Properties

		public AddNotchesTool Tool { get; }

		#endregion Properties

		#region Construction

		public AddNotches(AddNotchesTool tool)
		{
			Tool = tool;
		}

		#endregion Construction

		#region Methods

		public void CleanupTool()
		{
			// The null-conditional call does nothing when the state was built with a null tool.
			Tool?.Cleanup();
		}

		#endregion Methods
	}
}
