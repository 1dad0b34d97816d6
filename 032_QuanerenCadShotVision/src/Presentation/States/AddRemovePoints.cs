using Quaneren.CadShotVision.Tools.Points;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.CadShotVision.Presentation.States
{
	/// <summary>
	/// A state handler which allows the user to add or remove PrePattern Points and Blades.
	/// </summary>
	public class AddRemovePoints : ViewerNavigation, IToolState
	{
		#region Properties

		public AddRemovePointsTool Tool { get; }

		#endregion Properties

		#region Construction

		public AddRemovePoints(AddRemovePointsTool tool)
		{
			Tool = tool;
		}

		#endregion Construction

		#region Methods

		/// <summary>
		/// Disposes the tool's temporary state when leaving this state; tolerates a null tool.
		/// </summary>
		public void CleanupTool()
		{
			Tool?.Cleanup();
		}

		#endregion Methods
	}
}
