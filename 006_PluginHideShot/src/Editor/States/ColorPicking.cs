/*
 * Navigation state that holds the color picker tool and, through IToolState, lets its owner clean
 * it up; a null tool is tolerated.
 */
using Quaneren.Presentation.Imaging.States;
using Plugin.HideShot.Editor.Tools.ColorPicking;

namespace Plugin.HideShot.Editor.States
{
    public class ColorPicking : ViewerNavigation, IToolState
    {
        public ColorPicking(PickerTool tool)
        {
            Tool = tool;
        }

        public PickerTool Tool { get; }

        public void CleanupTool()
        {
            Tool?.Cleanup();
        }
    }
}
