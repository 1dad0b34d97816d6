/*
 * Navigation state that holds the zone-erasing tool and exposes its cleanup through IToolState;
 * cleanup does nothing when the tool is null.
 */
using Quaneren.Presentation.Imaging.States;
using Plugin.HideShot.Editor.Tools;

namespace Plugin.HideShot.Editor.States
{
    public class Erasing : ViewerNavigation, IToolState
    {
        public Erasing(EraseZonesTool tool)
        {
            Tool = tool;
        }

        public EraseZonesTool Tool { get; }

        public void CleanupTool()
        {
            Tool?.Cleanup();
        }
    }
}
