/*
 * Places and removes tangent guides whose angle comes from GuideVisualCollection.GetTangentAngle
 * for the chosen interactive point and whose offset is the tool's _offset. The offset is seeded
 * from TangentGuideToolSettings and written back in Cleanup. Unlike the angle and distance tools,
 * it hands the interactive point itself to Guides.AddTangentGuide together with a separate
 * displacement, instead of a precomputed position. A click on an existing tangent guide goes to
 * TryRemoveAt whatever its offset.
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
    public sealed class TangentGuideTool : GuideTool
    {
        public static readonly string RemoveGuideCursor = "RemoveTangentGuide";
        private double _offset;

        public TangentGuideTool(IEditor editor)
            : base(editor)
        {
            // Settings must be assigned before _offset is read from Settings.Offset at the end of
            // the constructor.
            Settings = this.GetSettings<TangentGuideToolSettings>();

            InstallAction(new ResizeSelectionMarquee(editor, false, false));
            InstallAction(new RemoveEntities(editor));

            _offset = Settings.Offset;
        }

        /// <summary>
        /// Saves the offset into Settings before base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            Settings.Offset = _offset;
            base.Cleanup();
        }

        /// <summary>
        /// This tool name that is displayed to the users or nullable.
        /// </summary>
        public override string Name => CoreResources.TangentGuideTool;

        /// <summary>
        /// The description of this tool that is displayed to the users or nullable.
        /// </summary>
        public override string Description => CoreResources.TangentGuideToolDescription;
        public override string ImageName => "GuideTangent";
        public TangentGuideToolSettings Settings { get; }
        protected override string GuideCursor => "AddRemoveTangentGuide";
        protected override string AddGuideCursor => "AddTangentGuide";

        protected override IEnumerable<GuideParameter> GetGuidePreviewParameters(
            params IInteractivePoint[] interactivePoints)
        {
            // The anonymous type pairs each point with its tangent angle, computed once per point
            // per enumeration; GetValueOrDefault turns a missing angle into 0.
            return interactivePoints.Select(
                interactivePoint => new
                {
                    interactivePoint,
                    angle = GuideVisualCollection.GetTangentAngle(interactivePoint).GetValueOrDefault()
                }).Select(
                a => new CrossGuideParameter(
                    Editor,
                    a.interactivePoint.Position + ConvertViewSpaceDisplacement(Editor, a.interactivePoint),
                    a.angle,
                    _offset,
                    PreviewOpacity));
        }

        protected override void AddOrRemoveGuides(ProfileData data)
        {
            InteractiveObjectClicked = null;

            if (CurrentState is MarqueeSelecting marqueeSelecting)
            {
                // For a marquee selection the point itself is passed with a zero displacement.
                AddOrRemoveGuidesFromMarqueeSelection(marqueeSelecting,
                    p => Guides.AddTangentGuide(p, Point2d.Zero, _offset));

                return;
            }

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
                        // At the origin there is no interactive point, so null is passed and the
                        // guide sits at Point2d.Zero.
                        Guides.AddTangentGuide(null, Point2d.Zero, _offset);
                    }

                    DetectAndPreview();
                    return;
                }

                if (!Guides.TryRemoveAt(SelectionAssistant.ClosestInteractivePoint.Position))
                {
                    var displacement = ConvertViewSpaceDisplacement(Editor, SelectionAssistant.ClosestInteractivePoint);
                    // The point and its view-space displacement are passed separately, while
                    // removal above was tested at the point's raw position.
                    Guides.AddTangentGuide(SelectionAssistant.ClosestInteractivePoint, displacement, _offset);
                }
            }

            DetectAndPreview();
        }

        public double Offset
        {
            get => _offset;

            // Near-zero offsets snap to exactly 0, e.g. -0.0005 becomes 0, while -0.5 is kept, so
            // offsets may be negative.
            set => Set(() => Offset, ref _offset, System.Math.Abs(value) < 0.001f ? 0 : value);
        }
        public override Visibility TangentGuideToolVisibility => Visibility.Collapsed;

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return
                new HelpTextItem("LMB", Resources.TangentGuideToolHelpTextForLmb);
            yield return
                new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
            yield return
                new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
        }
    }
}
