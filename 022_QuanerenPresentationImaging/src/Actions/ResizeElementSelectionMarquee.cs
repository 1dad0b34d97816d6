/*
 * Drives the selection marquee as the pointer moves. Once the pointer is at least the threshold
 * away from the click point, it enters MarqueeSelecting, shows the marquee and captures the mouse.
 * It then resizes the marquee between the click point and the pointer.
 */
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Imaging.States;

namespace Quaneren.Presentation.Imaging.Actions
{
    public class ResizeElementSelectionMarquee : Action
    {
        /// <summary>
        /// Distance in the units of the input points; below it no marquee starts. For example, a
        /// move from (10,10) to (11,11) is about 1.41, so nothing happens.
        /// </summary>
        public static readonly double MarqueeSelectionDisplacementThreshold = 2;

        public ResizeElementSelectionMarquee(IEditor editor) : base(editor){}

        public override string Id => "ResizeSelectionMarquee";

        public override void Execute(ProfileData data)
        {
            if (Editor.HasFocus == false)
            {
                Editor.SelectionMarquee.Hide();
                return;
            }

            if (Editor.CurrentState is None or States.SelectMultipleElements)
            {
                if ((Editor.InputEventManager.TrackedPoint - Editor.InputEventManager.ClickPoint).Length < MarqueeSelectionDisplacementThreshold) { return; }
                Editor.CurrentState = new MarqueeSelecting(Editor.InputEventManager.ClickPoint);
                Editor.SelectionMarquee.Show(Editor.InputEventManager.ClickPoint);
                Editor.View.CaptureMouse();
            }
            // This is also true right after the switch above, so the first resize happens in the
            // same call.
            if (Editor.CurrentState is MarqueeSelecting)
            {
                Editor.SelectionMarquee.Resize(Editor.InputEventManager.ClickPoint, Editor.InputEventManager.TrackedPoint);
            }
        }
    }
}
