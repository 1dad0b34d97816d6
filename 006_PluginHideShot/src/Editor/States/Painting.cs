/*
 * Navigation state wrapping the paint tool, with IToolState cleanup forwarded to it only when the
 * tool is not null.
 */
using Quaneren.Presentation.Imaging.States;
using Plugin.HideShot.Editor.Tools;

namespace Plugin.HideShot.Editor.States
{
    public class Painting : ViewerNavigation, IToolState
    {
        public Painting(PaintTool tool)
        {
            Tool = tool;
        }

        public PaintTool Tool { get; }

        public void CleanupTool()
        {
            Tool?.Cleanup();
        }
    }
}
