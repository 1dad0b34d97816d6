/*
 * Navigation state that carries the zone-painting tool and, via IToolState, forwards cleanup to
 * it, skipping a null tool.
 */
using Quaneren.Presentation.Imaging.States;
using Plugin.HideShot.Editor.Tools;

namespace Plugin.HideShot.Editor.States
{
    public class Grading : ViewerNavigation, IToolState
    {
        public Grading(PaintZonesTool tool)
        {
            Tool = tool;
        }

        public PaintZonesTool Tool { get; }

        public void CleanupTool()
        {
            Tool?.Cleanup();
        }
    }
}
