/*
 * A viewer-navigation state holding a PickerTool; CleanupTool calls the tool's Cleanup, or does
 * nothing if the tool is null.
 */
using Quaneren.Presentation.Imaging.States;
using Quaneren.CadShotVision.Tools.ColorPicking;

namespace Quaneren.CadShotVision.Presentation.States
{
	public class ColorPicking : ViewerNavigation, IToolState
	{
		public PickerTool Tool { get; }

		public ColorPicking(PickerTool tool)
		{
			Tool = tool;
		}

		public void CleanupTool()
		{
			Tool?.Cleanup();
		}
	}
}
