/*
 * Places and removes cross guides drawn at one shared angle, kept in _angle. The angle is seeded
 * from AngleGuideToolSettings at construction and written back in Cleanup. On release,
 * AddOrRemoveGuides adds guides over a marquee selection, retunes a clicked guide whose angle
 * differs, or toggles a guide at the release point, the nearest interactive point or the origin,
 * and GetGuidePreviewParameters draws matching preview crosses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.Inputs;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Visuals;

namespace Quaneren.Presentation.Pattern.Tools.Guides
{
    [Obfuscation(Exclude = true)]
    public sealed class AngleGuideTool : GuideTool
    {
        public static readonly string RemoveGuideCursor = "RemoveAngleGuide";
        private double _angle;

        /// <summary>
        /// Settings is fetched first because _angle is seeded from Settings.Angle; later edits to
        /// _angle stay in the tool until Cleanup copies them back.
        /// </summary>
        public AngleGuideTool(IEditor editor)
            : base(editor)
        {
            Settings = this.GetSettings<AngleGuideToolSettings>();

            InstallAction(new ResizeSelectionMarquee(editor, false, false));
            InstallAction(new RemoveEntities(editor));

            _angle = Settings.Angle;
        }

        public override void Cleanup()
        {
            Settings.Angle = _angle;
            base.Cleanup();
        }

        /// <summary>
        /// This tool name that is displayed to the users or nullable.
        /// </summary>
        public override string Name => CoreResources.AngleGuideTool;

        /// <summary>
        /// The description of this tool that is displayed to the users or nullable.
        /// </summary>
        public override string Description => CoreResources.AngleGuideToolDescription;
        public override string ImageName => "GuideAngle";
        public AngleGuideToolSettings Settings { get; }
        protected override string GuideCursor => "AddRemoveAngleGuide";
        protected override string AddGuideCursor => "AddAngleGuide";

        /// <summary>
        /// Select is deferred, so _angle is read when the sequence is enumerated; each point gives
        /// one cross at its position plus its view-space displacement, with offset 0.
        /// </summary>
        protected override IEnumerable<GuideParameter> GetGuidePreviewParameters(
            params IInteractivePoint[] interactivePoints)
        {
            return interactivePoints.Select(
                p => new CrossGuideParameter(
                    Editor, p.Position + ConvertViewSpaceDisplacement(Editor, p), _angle, 0, PreviewOpacity));
        }

        protected override void AddOrRemoveGuides(ProfileData data)
        {
            InteractiveObjectClicked = null;

            // In a marquee selection the callback places guides at each point's raw position,
            // without the displacement used for single clicks.
            if (CurrentState is MarqueeSelecting marqueeSelecting)
            {
                AddOrRemoveGuidesFromMarqueeSelection(marqueeSelecting,
                    p => Guides.AddAngleGuide(p.Position, _angle));

                return;
            }

            var removingGuide = Guides.TryGet(InputEventManager.ReleasePoint) as AngleGuideVisual;
            // A differing guide is replaced, not removed: with _angle 0.52 a guide at 0.50 (gap
            // 0.02) is rebuilt at 0.52 in place, while one at 0.515 (gap 0.005) falls through to
            // TryRemoveAt.
            if (removingGuide != null
                && System.Math.Abs(removingGuide.Angle - _angle) > 0.01)
            {
                removingGuide.Cleanup();
                Guides.Remove(removingGuide);

                Guides.AddAngleGuide(removingGuide.Position, _angle);

                return;
            }

            if (!Guides.TryRemoveAt(InputEventManager.ReleasePoint))
            {
                // With no interactive point nearby, only a release near the origin acts, toggling
                // a guide at Point2d.Zero; elsewhere the method returns without calling
                // DetectAndPreview.
                if (SelectionAssistant.ClosestInteractivePoint == null)
                {
                    if (!IsNearOrigin)
                    {
                        return;
                    }

                    if (!Guides.TryRemoveAt(Point2d.Zero))
                    {
                        Guides.AddAngleGuide(Point2d.Zero, _angle);
                    }

                    DetectAndPreview();
                    return;
                }

                if (!Guides.TryRemoveAt(SelectionAssistant.ClosestInteractivePoint.Position))
                {
                    var displacement = ConvertViewSpaceDisplacement(Editor, SelectionAssistant.ClosestInteractivePoint);
                    Guides.AddAngleGuide(SelectionAssistant.ClosestInteractivePoint.Position + displacement, _angle);
                }
            }

            DetectAndPreview();
        }

        public double Angle
        {
            get => _angle;

            // Magnitudes below 0.001 snap to exactly 0, so 0.0004 is stored as 0; other values
            // pass through ConstrainAngle before Set stores them.
            set => Set(() => Angle, ref _angle, System.Math.Abs(value) < 0.001f ? 0 : value.ConstrainAngle());
        }

        public override Visibility AngleGuideToolVisibility => Visibility.Collapsed;

        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return
                new HelpTextItem("LMB", Resources.AngleGuideToolHelpTextForLmb);
            yield return
                new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
            yield return
                new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
        }
    }
}
