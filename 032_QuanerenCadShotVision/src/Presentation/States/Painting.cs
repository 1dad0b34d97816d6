using Quaneren.Presentation.Imaging.States;
using Quaneren.CadShotVision.Tools.Painting;

namespace Quaneren.CadShotVision.Presentation.States
{
	/// <summary>
	/// A state handler which allows the user to modify paint to mark
	/// </summary>
	public class Painting : ViewerNavigation, IToolState
	{
		public PaintTool Tool { get; }

		public Painting(PaintTool tool)
		{
			Tool = tool;
		}

		public void CleanupTool()
		{
			// Releases the paint tool's state when leaving painting; a null tool is ignored.
			Tool?.Cleanup();
		}
	}
}
