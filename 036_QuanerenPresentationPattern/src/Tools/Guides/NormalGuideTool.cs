/*
 * Places and removes normal guides, which carry no adjustable parameter, so unlike the angle,
 * distance and tangent tools this one keeps no value and reads no settings. AddOrRemoveGuides
 * handles a marquee selection or toggles a guide at the release point, the nearest interactive
 * point or the origin, and previews are crosses with angle and offset both 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Visuals;

namespace Quaneren.Presentation.Pattern.Tools.Guides
{
    [Obfuscation(Exclude = true)]
    public sealed class NormalGuideTool : GuideTool
    {
        /// <summary>
        /// Public so other code can refer to the same cursor name that AddGuideCursor returns.
        /// </summary>
        public static readonly string AddGuideCursorName = "AddNormalGuide";
        public static readonly string RemoveGuideCursorName = "RemoveNormalGuide";

        public NormalGuideTool(IEditor editor)
            : base(editor)
        {
            InstallAction(new ResizeSelectionMarquee(editor, false, false));
            InstallAction(new RemoveEntities(editor));
        }

        /// <summary>
        /// This tool name that is displayed to the users or nullable.
        /// </summary>
        public override string Name => CoreResources.NormalGuideTool;

        /// <summary>
        /// The description of this tool that is displayed to the users or nullable.
        /// </summary>
        public override string Description => CoreResources.NormalGuideToolDescription;
        public override string ImageName => "GuideNormal";

        protected override string GuideCursor => "AddRemoveNormalGuide";
        protected override string AddGuideCursor => AddGuideCursorName;

        protected override IEnumerable<GuideParameter> GetGuidePreviewParameters(
            params IInteractivePoint[] interactivePoints)
        {
            // Each preview is a cross at the point's position plus its view-space displacement,
            // with angle 0 and offset 0 fixed.
            return interactivePoints.Select(
                p => new CrossGuideParameter(
                    Editor, p.Position + ConvertViewSpaceDisplacement(Editor, p), 0, 0, PreviewOpacity));
        }

        /// <summary>
        /// There is no replace branch here: a non-marquee click on an existing normal guide goes
        /// straight to TryRemoveAt.
        /// </summary>
        protected override void AddOrRemoveGuides(ProfileData data)
        {
            InteractiveObjectClicked = null;

            if (CurrentState is MarqueeSelecting marqueeSelecting)
            {
                AddOrRemoveGuidesFromMarqueeSelection(marqueeSelecting, p => Guides.AddNormalGuide(p.Position));
                return;
            }

            if (!Guides.TryRemoveAt(InputEventManager.ReleasePoint))
            {
                // Without a nearby interactive point the release only matters near the origin;
                // otherwise the method returns before DetectAndPreview.
                if (SelectionAssistant.ClosestInteractivePoint == null)
                {
                    if (!IsNearOrigin)
                    {
                        return;
                    }

                    // The origin acts as a toggle: a guide there is removed, else a new one is
                    // added at Point2d.Zero.
                    if (!Guides.TryRemoveAt(Point2d.Zero))
                    {
                        Guides.AddNormalGuide(Point2d.Zero);
                    }

                    DetectAndPreview();
                    return;
                }

                // Toggling uses the raw position for removal and the displaced position for
                // adding.
                if (!Guides.TryRemoveAt(SelectionAssistant.ClosestInteractivePoint.Position))
                {
                    var displacement = ConvertViewSpaceDisplacement(Editor, SelectionAssistant.ClosestInteractivePoint);
                    Guides.AddNormalGuide(SelectionAssistant.ClosestInteractivePoint.Position + displacement);
                }
            }

            DetectAndPreview();
        }

        public override Visibility NormalGuideToolVisibility => Visibility.Collapsed;

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return
                new HelpTextItem("LMB", Resources.NormalGuideToolHelpTextForLmb);
            yield return
                new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
            yield return
                new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
        }
    }
}
