/*
 * Places and removes circular guides sharing one radius, kept in _radius. The radius comes from
 * DistanceGuideToolSettings at construction and goes back to it in Cleanup. A release is routed
 * through AddOrRemoveGuides to the marquee path, to resizing a clicked circle, or to toggling a
 * circle at the release point, the nearest interactive point or the origin;
 * GetGuidePreviewParameters previews circles with the same radius.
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
    public sealed class DistanceGuideTool : GuideTool
    {
        public static readonly string RemoveGuideCursor = "RemoveDistanceGuide";
        private double _radius;

        public DistanceGuideTool(IEditor editor)
            : base(editor)
        {
            Settings = this.GetSettings<DistanceGuideToolSettings>();

            InstallAction(new ResizeSelectionMarquee(editor, false, false));
            InstallAction(new RemoveEntities(editor));

            _radius = Settings.Radius;
        }

        /// <summary>
        /// Writing _radius back before base.Cleanup leaves the last radius in Settings, which is
        /// where the constructor seeds _radius from.
        /// </summary>
        public override void Cleanup()
        {
            Settings.Radius = _radius;
            base.Cleanup();
        }

        /// <summary>
        /// This tool name that is displayed to the users or nullable.
        /// </summary>
        public override string Name => CoreResources.DistanceGuideTool;

        /// <summary>
        /// The description of this tool that is displayed to the users or nullable.
        /// </summary>
        public override string Description => CoreResources.DistanceGuideToolDescription;
        public override string ImageName => "GuideCircle";
        public DistanceGuideToolSettings Settings { get; }
        protected override string GuideCursor => "AddRemoveDistanceGuide";
        protected override string AddGuideCursor => "AddDistanceGuide";

        protected override IEnumerable<GuideParameter> GetGuidePreviewParameters(
            params IInteractivePoint[] interactivePoints)
        {
            // Each interactive point yields one CircleGuideParameter centred at its position plus
            // ConvertViewSpaceDisplacement, drawn at PreviewOpacity.
            return interactivePoints.Select(
                p => new CircleGuideParameter(
                    Editor, p.Position + ConvertViewSpaceDisplacement(Editor, p), _radius, PreviewOpacity));
        }

        protected override void AddOrRemoveGuides(ProfileData data)
        {
            InteractiveObjectClicked = null;

            if (CurrentState is MarqueeSelecting marqueeSelecting)
            {
                AddOrRemoveGuidesFromMarqueeSelection(marqueeSelecting,
                    p => Guides.AddDistanceGuide(p.Position, _radius));

                return;
            }

            var removingGuide = Guides.TryGet(InputEventManager.ReleasePoint) as DistanceGuideVisual;
            // A circle under the release point whose radius is more than 0.01 away from _radius is
            // resized by replacement: with _radius 6, a circle of 5.5 is cleaned up, removed and
            // re-added at its old centre with radius 6, and this return skips DetectAndPreview.
            if (removingGuide != null
                && System.Math.Abs(removingGuide.Radius - _radius) > 0.01)
            {
                removingGuide.Cleanup();
                Guides.Remove(removingGuide);

                Guides.AddDistanceGuide(removingGuide.Position, _radius);

                return;
            }

            // Removal is tried first at the release point; only when nothing is removed there do
            // the nearest interactive point or the origin come into play.
            if (!Guides.TryRemoveAt(InputEventManager.ReleasePoint))
            {
                if (SelectionAssistant.ClosestInteractivePoint == null)
                {
                    if (!IsNearOrigin)
                    {
                        return;
                    }

                    if (!Guides.TryRemoveAt(Point2d.Zero))
                    {
                        Guides.AddDistanceGuide(Point2d.Zero, _radius);
                    }

                    DetectAndPreview();
                    return;
                }

                // The removal test uses the point's raw position, while the new circle is centred
                // at that position plus the view-space displacement.
                if (!Guides.TryRemoveAt(SelectionAssistant.ClosestInteractivePoint.Position))
                {
                    var displacement = ConvertViewSpaceDisplacement(Editor, SelectionAssistant.ClosestInteractivePoint);
                    Guides.AddDistanceGuide(SelectionAssistant.ClosestInteractivePoint.Position + displacement, _radius);
                }
            }

            DetectAndPreview();
        }

        public double Radius
        {
            get => _radius;

            // Near-zero input snaps to 0, e.g. 0.0009 becomes 0 and 0.002 stays; unlike the angle
            // setter, no constraint is applied, so a negative radius such as -3 is stored as
            // given.
            set => Set(() => Radius, ref _radius, System.Math.Abs(value) < 0.001f ? 0 : value);
        }

        public override Visibility DistanceGuideToolVisibility => Visibility.Collapsed;

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return
                new HelpTextItem("LMB", Resources.DistanceGuideToolHelpTextForLmb);
            yield return
                new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
            yield return
                new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
        }
    }
}
