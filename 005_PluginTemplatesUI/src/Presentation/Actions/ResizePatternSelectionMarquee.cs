/*
 * Drives the rubber-band selection rectangle as the pointer moves. When idle or multi-selecting,
 * once the pointer is at least the threshold away from the click point, it switches to
 * MarqueeSelecting, shows the marquee at the click point and captures the mouse. While in that
 * state, each call stretches the marquee between the click and tracked points. Losing focus hides
 * it.
 */
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Inputs;
using Plugin.Templates.UI.Presentation.States;
using Plugin.Templates.UI.TemplateEditing;

namespace Plugin.Templates.UI.Presentation.Actions
{
    public class ResizePatternSelectionMarquee : Action
    {
        public ResizePatternSelectionMarquee(IEditor editor) : base(editor) {}

        /// <summary>
        /// The number of pixels the mouse must be displaced in a mouse-down-drag-up gesture before it is 
        /// considered a marquee-selection instead of a selection-click
        /// </summary>
        public static readonly double MarqueeSelectionDisplacementThreshold = 2.0;

        public override string Id => "ResizeSelectionMarquee";

        public override void Execute(ProfileData data)
        {
            if (!HasFocus)
            {
                SelectionMarquee.Hide();
                return;
            }

            if (CurrentState is None || CurrentState is States.SelectMultiplePatterns)
            {
                // Click at (10,10) with the pointer at (11,11) gives a distance of about 1.41,
                // still a click; at (12,10) the distance is exactly 2 and the marquee starts.
                if ((InputEventManager.TrackedPoint - InputEventManager.ClickPoint).Length
                    >= MarqueeSelectionDisplacementThreshold)
                {
                    CurrentState = new MarqueeSelecting(InputEventManager.ClickPoint);
                    SelectionMarquee.Show(InputEventManager.ClickPoint);
                    View.CaptureMouse();
                }
            }

            // Tested again after the switch, so the marquee is sized in the same call that starts
            // it.
            if (CurrentState is MarqueeSelecting)
            {
                SelectionMarquee.Resize(InputEventManager.ClickPoint, InputEventManager.TrackedPoint);
            }
        }
    }
}
