using Quaneren.Presentation.Imaging.States;
using Quaneren.CadShotVision.Tools.Marks;

namespace Quaneren.CadShotVision.Presentation.States
{
	/// <summary>
	/// A state handler which allows the user to modify marks to mark
	/// </summary>
	public class Marking : ViewerNavigation, IToolState
	{
		public MarkTool Tool { get; }

		public Marking(MarkTool tool)
		{
			Tool = tool;
		}

		public void CleanupTool()
		{
			// Releases the mark tool's state when leaving marking; a null tool is ignored.
			Tool?.Cleanup();
		}
	}
}
