/*
 * Implements an interactive extend/trim editing tool. The user selects open continuous entities
 * and hovers a destination entity, and the tool works out where each selected line, poly, curve or
 * arc meets that destination and whether to lengthen it to that point or cut it there. Hover,
 * modifier and state changes run PreviewExtendTrim, which builds a visual preview and hides the
 * originals; ExtendTrimReleased repeats the same computation on mouse-up and replaces the
 * entities. Per-type ExtendTrim overloads, picked by the ContinuousEntity dispatcher, each return
 * one best-ranked result or null. The shared _intersectionResults list remembers earlier trim
 * sides, and the toggles are copied from Settings in the constructor and written back in Cleanup.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extends;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Tools.Selectors;
using GalaSoft.MvvmLight.CommandWpf;
using Line2d = Quaneren.Core.Geometry.Line2d;
using ContinuousEntity = Quaneren.Core.Entities.ContinuousEntity;
using Point2d = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Presentation.Pattern.Tools.Editing.ExtendTrimLegacy
{
    [Obfuscation(Exclude = true)]
    public sealed class ExtendTrimTool : EditingTool
    {
        /// <summary>
        /// Holds the first non-empty result set produced by a preview, passed on as previousResults
        /// so a trimmed source keeps cutting the same end while the cursor moves. Null means
        /// nothing is remembered. It is reset by ClearPreview, by Editor_ChangesCompleted (unless
        /// automatically closing) and whenever GetIntersectionResults yields an Extend result.
        /// </summary>
        private List<ExtendTrimToolIntersectionResult> _intersectionResults;
        /// <summary>
        /// Working copy of the junction toggle, loaded from Settings in the constructor and saved
        /// back in Cleanup; the ExtendTrim overloads receive this field's value rather than reading
        /// Settings.
        /// </summary>
        private bool _isJunctionsEnabled;

        /// <summary>
        /// Working copy of the corner-mode toggle, with the same load and save cycle; it is only
        /// read through IsCornerModeActive.
        /// </summary>
        private bool _isCornerModeEnabled;

        /// <summary>
        /// Wires the tool up: press and release handlers are registered as mouse profiles,
        /// closest-entity changes trigger previews, and clipboard, delete, break-at-corners and
        /// flip actions are installed before the toggles are loaded.
        /// </summary>
        public ExtendTrimTool(IEditor editor) : base(
           editor,
           "https://help.example/docs/patternsmith-11/pattern-editor/design-tab/edit-tools/extend-trim/",
           EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes,
           int.MaxValue,
           SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            // Grab a reference to the tool's settings
            Settings = GetSettings<ExtendTrimToolSettings>();
            // Clears the advanced-tool flag each time this tool is built; EnableAdvanceUserMode is
            // what switches the editor over to the other ExtendTrimTool type.
            Settings.SettingsSource.PatternEditorSettings.UseAdvancedExtendTrimTool = false;
            ProfileManager.AddProfiles(ExtendTrimPressedProfiles, ExtendTrimPressed);

            ProfileManager.AddProfiles(ExtendTrimReleasedProfiles, ExtendTrimReleased);

            // Each change of hovered entity recomputes the preview; Cleanup removes this handler.
            SelectionAssistant.ClosestEntityChanged += SelectionAssistant_ClosestEntityChanged;
            SelectionAssistant.InstallDefaultSelectionActions(this);

            SelectionCenterPoint.IsEnabled = false;
            InstallAction(new CutEntities(editor));
            InstallAction(new CopyEntities(editor));
            InstallAction(new PasteEntities(editor));
            InstallAction(new ClearPseudoClipboard(editor));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));

            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));


            // The toggle fields must be filled before PreviewExtendTrim runs, since it reads
            // _isShowingPreview and _isJunctionsEnabled directly.
            _isJunctionsEnabled = Settings.IsJunctionsEnabled;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;
            _isCornerModeEnabled = Settings.IsCornerModeEnabled;
            // Initial preview pass; with no hovered entity it only clears any preview state.
            PreviewExtendTrim();

        }

        /// <summary>
        /// Unsubscribes first, then writes the current toggle values into Settings before base
        /// cleanup, so the next instance of the tool starts with whatever the user last chose.
        /// </summary>
        public override void Cleanup()
        {
            SelectionAssistant.ClosestEntityChanged -= SelectionAssistant_ClosestEntityChanged;
            Settings.IsJunctionsEnabled = _isJunctionsEnabled;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;
            Settings.IsCornerModeEnabled = _isCornerModeEnabled;
            base.Cleanup();
        }

        #region Properties

        private GalaSoft.MvvmLight.CommandWpf.RelayCommand _enableAdvanceUserModeCommand;

        public override string Name => Core.Properties.Resources.ExtendTool;

        public override string Description => Core.Properties.Resources.ExtendToolDescription;

        public override string ImageName => "Extend";

        /// <summary>
        /// Gets the <see cref="ExtendTrimToolSettings"/>.
        /// </summary>
        public ExtendTrimToolSettings Settings { get; }

        /// <summary>
        /// Gets whether Junctions are currently enabled.
        /// <para/>
        /// Intersections are detected with junctions even when this is disabled.
        /// </summary>
        public bool IsJunctionsEnabled
        {
            get => _isJunctionsEnabled;
            // Set updates the backing field and raises change notification for bindings; changing
            // the toggle does not itself re-run the preview, the next hover or modifier change
            // does.
            set => Set(() => IsJunctionsEnabled, ref _isJunctionsEnabled, value);
        }

        /// <summary>
        /// When on, and exactly two non-parallel continuous entities are selected, preview and
        /// release trim or extend the two selected entities against each other instead of against
        /// the hovered entity.
        /// </summary>
        public bool IsCornerModeEnabled
        {
            get { return _isCornerModeEnabled; }
            set => Set(() => IsCornerModeEnabled, ref _isCornerModeEnabled, value);
        }

        /// <summary>
        /// Gets or sets whether the Extend will be previewed before either Extend or Trim are used.
        /// </summary>
        public override bool IsShowingPreview
        {
            get => _isShowingPreview;
            set
            {
                // Turning the preview on only takes effect at the next PreviewExtendTrim call,
                // while turning it off removes the current preview visual right away.
                Set(() => IsShowingPreview, ref _isShowingPreview, value);

                if (!value)
                {
                    Canvas.RequestChanges(new DestroyVisualPreviewParameter());
                }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Indicates if the specified EntityType can be used with the tool.
        /// </summary>
        protected override bool IsEntityTypeUsable(Quaneren.Core.Entities.Entity entity)
        {
            // Only continuous entities can act as sources or destinations; the same test is the
            // selection assistant's filter below.
            return entity is ContinuousEntity;
        }

        /// <summary>
        /// Returns the <see cref="SelectionAssistantConfiguration"/> used by the <see cref="EditingTool.SelectionAssistant"/> on this instance of the <see cref="EditingTool"/>.
        /// <para/>
        /// This method should be overriden on a per-tool basis to configure the <see cref="SelectionAssistantConfiguration"/> to fit the needs of the <see cref="EditingTool"/>.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration()
        {
            // Detection-only mode finds the usable entity nearest the cursor within the selector
            // tool's detection range, ignoring interactive points; that entity becomes the
            // destination for every ExtendTrim call.
            return new SelectionAssistantConfiguration
            {
                AssistantMode = SelectionAssistantMode.DetectionOnly,
                DetectInteractivePoints = false,
                EntityDetectionRange = GetSettings<SelectorToolSettings>().EntityDetectionRange,
                FilterFunction = IsEntityTypeUsable,
            };
        }

        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            // Pan or zoom moves the cursor relative to the geometry, so detection of the closest
            // entity is repeated.
            SelectionAssistant.Detect(null);
        }

        /// <summary>
        /// After an edit is applied, the remembered results are dropped and detection re-run so the
        /// next preview is computed against the new geometry; when the tool closes automatically
        /// none of this is done.
        /// </summary>
        protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            base.Editor_ChangesCompleted(sender, e);

            if (IsAutomaticallyClosing)
            {
                return;
            }

            _intersectionResults = null;
            SelectionAssistant.Detect(null);
        }

        /// <summary>
        /// Undoes every preview effect in one place: hidden originals are shown again, the preview
        /// visual is destroyed, and remembered trim sides are forgotten so the next preview starts
        /// fresh.
        /// </summary>
        private void ClearPreview()
        {
            RestoreHiddenEntities();
            Canvas.RequestChanges(new DestroyVisualPreviewParameter());
            _intersectionResults = null;
        }

        protected override void Editor_CurrentStateChanged(object sender, StateEventArgs e)
        {
            base.Editor_CurrentStateChanged(sender, e);

            // With Shift held and the editor back in the None state, only detection is repeated;
            // with Shift held in any other state the preview is cleared first.
            if (e.CurrentState is None && CurrentModifierFlags.HasFlag(ModifierFlags.Shift))
            {
                SelectionAssistant.Detect(null);
                return;
            }
            if (CurrentModifierFlags.HasFlag(ModifierFlags.Shift))
            {
                ClearPreview();
                SelectionAssistant.Detect(null);
            }
        }

        protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            base.Editor_CurrentModifierFlagsChanged(sender, e);
            // Exact comparison: only Shift alone clears here. Shift combined with another modifier
            // reaches PreviewExtendTrim, which clears anyway because it tests the Shift flag with
            // HasFlag.
            if (CurrentModifierFlags == ModifierFlags.Shift)
            {
                ClearPreview();
                return;
            }

            PreviewExtendTrim();
        }

        /// <summary>
        /// True only when corner mode is on, exactly two continuous entities are selected, and they
        /// are not two lines parallel within 1e-05.
        /// </summary>
        private bool IsCornerModeActive
        {
            get
            {
                if (!_isCornerModeEnabled)
                {
                    return false;
                }

                var selectedEntities = GetSelectedEntities<ContinuousEntity>().ToList();

                bool AreParallelLines()
                {
                    if (selectedEntities[0] is LineEntity firstLine)
                    {
                        if (selectedEntities[1] is LineEntity secondLine)
                        {
                            return firstLine.Geometry.IsParallel(secondLine.Geometry, 1e-05, out _);
                        }
                    }

                    return false;
                }

                // The count check runs first, and && short-circuits, so AreParallelLines only
                // indexes [0] and [1] when two entities exist.
                return selectedEntities.Count == 2 &&
                       !AreParallelLines();
            }
        }

        #endregion

        #region LineEntity

        /// <summary>
        /// Looks up the remembered result for the same source entity and returns its side only if
        /// that result was a Trim. Null comes back when there is no list, no match, or the match
        /// was an Extend, letting callers fall back to their computed side.
        /// </summary>
        private static ExtendTrimToolEntitySide? GetEntitySideOverride(ContinuousEntity sourceEntity, List<ExtendTrimToolIntersectionResult> previousResults)
        {
            var previousResult = previousResults?.FirstOrDefault(r => r.SourceEntity.References(sourceEntity));
            if (previousResult?.Behavior == ExtendTrimToolBehavior.Trim)
            {
                return previousResult.SourceSide;
            }

            return null;
        }

        /// <summary>
        /// Rejects destinations with no distinct open ends for a junction: circles, ellipses and
        /// rectangles, plus polys and splines that are closed or whose start and end lie within
        /// 0.011 of each other. Every other continuous type is accepted.
        /// </summary>
        private static bool CanEntityBeUsedAsJunction(ContinuousEntity entity)
        {
            switch (entity)
            {
                case CircleEntity _:

                    return false;

                case EllipseEntity _:

                    return false;

                case PolyEntity polyEntity when polyEntity.IsClosed || polyEntity.Start.IsWithinCircle(polyEntity.End, 0.011):

                    return false;

                case SplineEntity splineEntity when splineEntity.IsClosed || splineEntity.Start.IsWithinCircle(splineEntity.End, 0.011):

                    return false;

                case RectangleEntity _:

                    return false;

                default:

                    return true;
            }
        }

        /// <summary>
        /// Tests every segment of the interpolated destination poly against the source line and
        /// maps the intersection code to a candidate: OnA extends, OnAandB trims, collinear trims
        /// with a sign-based side, and NotOnAorB gives a junction extend. The side is the line end
        /// nearer the hit. Example: a line from (0,0) to (10,0) and a segment at x=12 from y=-1 to
        /// 1 meet at (12,0), on the segment only, giving an Extend at End (2 &lt; 12).
        /// </summary>
        private static ExtendTrimToolIntersectionResult ExtendTrim(
            LineEntity sourceEntity,
            ContinuousEntity destinationEntity,
            Poly2d destinationPoly,
            Point2d trackedCanvasPoint,
            bool isJunctionsEnabled,
            List<ExtendTrimToolIntersectionResult> previousResults = null)
        {
            var results = new List<ExtendTrimToolIntersectionResult>();

            var sourceSideOverride = GetEntitySideOverride(sourceEntity, previousResults);

            var intersectionPoint = default(Point2d);

            foreach (var destinationSegment in destinationPoly.Segments)
            {
                // Make sure an intersection occurrs
                var intersectionCode = destinationSegment.Intersection(sourceEntity.Geometry, out intersectionPoint);
                // Point or parallel inputs have no single crossing, so that segment adds no
                // candidate.
                if (intersectionCode == IntersectionCode.InputWasPoint || intersectionCode == IntersectionCode.InputWasParallel)
                {
                    continue;
                }

                var distanceToStart = intersectionPoint.DistanceTo(sourceEntity.Start);
                var distanceToEnd = intersectionPoint.DistanceTo(sourceEntity.End);

                // Equal distances choose End.
                var sourceSide = distanceToStart < distanceToEnd
                    ? ExtendTrimToolEntitySide.Start
                    : ExtendTrimToolEntitySide.End;

                var intersectionDistance = intersectionPoint.DistanceTo(trackedCanvasPoint);

                switch (intersectionCode)
                {
                    case IntersectionCode.OnA:

                        results.Add(new ExtendTrimToolIntersectionResult(ExtendTrimToolBehavior.Extend, sourceEntity, sourceSide, destinationEntity, intersectionCode, intersectionPoint, intersectionDistance));

                        break;

                    case IntersectionCode.OnAandB:

                        results.Add(new ExtendTrimToolIntersectionResult(ExtendTrimToolBehavior.Trim, sourceEntity, sourceSide, destinationEntity, intersectionCode, intersectionPoint, intersectionDistance));

                        break;

                    case IntersectionCode.InputWasCollinear:

                        // This is a special case used by connected parallel lines.
                        // We need to carefully see which side is affected
                        // so things work as expected.
                        var destinationSign = EntityHelpers.GetSign(destinationEntity, trackedCanvasPoint);
                        // Both signs are measured against the destination: if the cursor and the
                        // source's start lie on the same side of it, Start is cut, otherwise End.
                        // A remembered trim side still wins over this.
                        var sourceSign = EntityHelpers.GetSign(destinationEntity, sourceEntity.Start);

                        sourceSide = destinationSign == sourceSign
                            ? ExtendTrimToolEntitySide.Start
                            : ExtendTrimToolEntitySide.End;

                        results.Add(new ExtendTrimToolIntersectionResult(
                            behavior: ExtendTrimToolBehavior.Trim,
                            sourceEntity,
                            sourceSide: sourceSideOverride ?? sourceSide,
                            destinationEntity,
                            intersectionCode,
                            intersectionPoint,
                            intersectionDistance));

                        break;

                    case IntersectionCode.NotOnAorB:

                        // Junctions add a candidate only when enabled, when the destination type
                        // allows them, and when the hit segment is the first or last of the poly.
                        if (!isJunctionsEnabled)
                        {
                            continue;
                        }

                        if (!CanEntityBeUsedAsJunction(destinationEntity))
                        {
                            continue;
                        }

                        // Make sure that the intersecting segment is the end or start segment.
                        // We do this because it is not super clear where the true "end" and  "start" are
                        // on the other polys.

                        var index = destinationPoly.Segments.IndexOf(destinationSegment);
                        // Example: for a poly with 5 segments only indices 0 and 4 pass; a
                        // crossing on segment 2 is dropped.
                        if (index != 0 && index != destinationPoly.Segments.Count() - 1)
                        {
                            continue;
                        }

                        results.Add(new ExtendTrimToolIntersectionResult(ExtendTrimToolBehavior.Extend, sourceEntity, sourceSide, destinationEntity, intersectionCode, intersectionPoint, intersectionDistance, true));

                        break;

                    default:

                        continue;
                }
            }

            // Ranking rule: extend hits (on the destination only) and collinear hits sort first,
            // because true sorts before false when descending. Among those, the hit nearest the cursor wins, and a
            // non-junction beats a junction at equal distance since false sorts before true. An
            // empty list gives null.
            return results.OrderByDescending(r => r.IntersectionCode == IntersectionCode.OnA || r.IntersectionCode == IntersectionCode.InputWasCollinear)
                .ThenBy(r => r.IntersectionDistance)
                .ThenBy(r => r.IsJunction)
                .FirstOrDefault();
        }

        #endregion

        #region PolyEntity

        /// <summary>
        /// Picks the source end nearer the given point. Equal distances choose End, so a point
        /// exactly midway trims or extends the End side.
        /// </summary>
        private static ExtendTrimToolEntitySide DetermineSourceSide(ContinuousEntity sourceEntity, Point2d point)
        {
            // Start is chosen if Start is closer than End
            // To the tracked canvas point

            var distanceToStart = sourceEntity.Start.DistanceTo(point);
            var distanceToEnd = sourceEntity.End.DistanceTo(point);

            return distanceToStart < distanceToEnd
                ? ExtendTrimToolEntitySide.Start
                : ExtendTrimToolEntitySide.End;
        }

        /// <summary>
        /// Chooses the poly end nearer the destination point closest to the cursor, and only that
        /// end segment is used for extension. Every crossing of any poly segment with the
        /// destination becomes a Trim candidate tagged InputWasCollinear, so it ranks together with
        /// extend hits. Extension candidates come from testing each destination segment against the
        /// chosen end segment.
        /// </summary>
        private static ExtendTrimToolIntersectionResult ExtendTrim(
            PolyEntity sourceEntity,
            ContinuousEntity destinationEntity,
            Poly2d destinationPoly,
            Point2d trackedCanvasPoint,
            bool isJunctionsEnabled,
            List<ExtendTrimToolIntersectionResult> previousResults = null)
        {
            // Closest point to the cursor (more or less)
            var pt = destinationEntity.ClosestCurvePoint(trackedCanvasPoint);

            // Unlike the line overload, the side here depends on where the cursor sits on the
            // destination, not on where the hit is.
            var sourceSide = DetermineSourceSide(sourceEntity, pt);

            var geometry = sourceSide == ExtendTrimToolEntitySide.Start
                ? sourceEntity.Geometry.Segments.First()
                : sourceEntity.Geometry.Segments.Last();

            var sourceSideOverride = GetEntitySideOverride(sourceEntity, previousResults);

            // Each source segment's Intersect with the destination poly can yield zero or more
            // points, and SelectMany flattens them into one candidate list with cursor distances.
            var results = sourceEntity.Geometry.Segments.SelectMany(destinationPoly.Intersect, (segment, intersectionPoint) => new {segment, intersectionPoint}).Select(a => new {a.segment, a.intersectionPoint, intersectionDistance = a.intersectionPoint.DistanceTo(trackedCanvasPoint)})
                .Select(a =>
                {
                    return new ExtendTrimToolIntersectionResult(ExtendTrimToolBehavior.Trim, sourceEntity, sourceSideOverride ?? sourceSide, destinationEntity, IntersectionCode.InputWasCollinear, a.intersectionPoint, a.intersectionDistance);
                })
                .ToList();

            // Parallel.ForEach bodies add concurrently, so a thread-safe bag collects the
            // candidates; the final sort decides the winner, not insertion order.
            var collection = new ConcurrentBag<ExtendTrimToolIntersectionResult>();

            var options = new ParallelOptions {MaxDegreeOfParallelism = Environment.ProcessorCount};

            Parallel.ForEach(destinationPoly.Segments, options, s => 
            {
                // Make sure an intersection occurrs
                var intersectionPoint = default(Point2d);
                var intersectionCode = s.Intersection(geometry, out intersectionPoint);
                if (intersectionCode == IntersectionCode.InputWasPoint || intersectionCode == IntersectionCode.InputWasParallel)
                {
                    return;
                }

                var intersectionDistance = intersectionPoint.DistanceTo(trackedCanvasPoint);

                switch (intersectionCode)
                {
                    case IntersectionCode.OnA:

                        collection.Add(new ExtendTrimToolIntersectionResult(ExtendTrimToolBehavior.Extend, sourceEntity, sourceSide, destinationEntity, intersectionCode, intersectionPoint, intersectionDistance));

                        break;

                    case IntersectionCode.NotOnAorB:

                        // Junction extends, as in the line overload, require the flag and a first
                        // or last destination segment.
                        var index = destinationPoly.Segments.IndexOf(s);
                        if (!isJunctionsEnabled)
                        {
                            return;
                        }

                        if (index != 0 && index != destinationPoly.Segments.Count() - 1)
                        {
                            return;
                        }

                        collection.Add(new ExtendTrimToolIntersectionResult(ExtendTrimToolBehavior.Extend, sourceEntity, sourceSide, destinationEntity, intersectionCode, intersectionPoint, intersectionDistance, true));

                        break;
                }
            });

            // Trims from real crossings and OnA extends rank first, then distance to the cursor,
            // then non-junction before junction.
            return results.Concat(collection)
                .OrderByDescending(r => r.IntersectionCode == IntersectionCode.OnA || r.IntersectionCode == IntersectionCode.InputWasCollinear)
                .ThenBy(r => r.IntersectionDistance)
                .ThenBy(r => r.IsJunction)
                .FirstOrDefault();
        }
        #endregion

        #region CurveEntity

        /// <summary>
        /// Serves splines and Bezier types. Each destination segment is first tested against the
        /// curve itself with tolerance 0.001, and a real crossing gives a Trim. Otherwise the
        /// straight line at the chosen end is intersected with the segment to find an extension
        /// point.
        /// </summary>
        private static ExtendTrimToolIntersectionResult ExtendTrim(
            CurveEntity sourceEntity,
            ContinuousEntity destinationEntity,
            Poly2d destinationPoly,
            Point2d trackedCanvasPoint,
            bool isJunctionsEnabled,
            List<ExtendTrimToolIntersectionResult> previousResults = null)
        {
            // Closest point to the cursor (more or less)
            var pt = destinationEntity.ClosestCurvePoint(trackedCanvasPoint);

            var sourceSide = DetermineSourceSide(sourceEntity, pt);


            // Start line runs from Start toward Start - StartVector and end line from End toward
            // End + EndVector; only the one on the chosen side is used.
            var lines = new[]
            {
                new Line2d(sourceEntity.Start, sourceEntity.Start - sourceEntity.StartVector),
                new Line2d(sourceEntity.End, sourceEntity.End + sourceEntity.EndVector)
            };

            var results = new List<ExtendTrimToolIntersectionResult>();

            var sourceSideOverride = GetEntitySideOverride(sourceEntity, previousResults);

            var curveIntersectionPoint = default(Point2d);
            var intersectionPoint = default(Point2d);

            foreach (var destinationSegment in destinationPoly.Segments)
            {
                var intersectionCode = sourceEntity.Curve.GetIntersectionPoint(destinationSegment, 0.001, out curveIntersectionPoint);

                if (intersectionCode == IntersectionCode.OnAandB)
                {
                    var curveIntersectionDistance = curveIntersectionPoint.DistanceTo(trackedCanvasPoint);
                    results.Add(new ExtendTrimToolIntersectionResult(ExtendTrimToolBehavior.Trim, sourceEntity, sourceSideOverride ?? sourceSide, destinationEntity, intersectionCode, curveIntersectionPoint, curveIntersectionDistance));
                    continue;
                }

                // Reached only when the curve does not cross this segment, so each segment gives
                // at most one candidate.
                var line = sourceSide == ExtendTrimToolEntitySide.Start ? lines[0] : lines[1];
                intersectionCode = destinationSegment.Intersection(line, out intersectionPoint);

                // Make sure an intersection occurrs
                if (intersectionCode == IntersectionCode.InputWasPoint || intersectionCode == IntersectionCode.InputWasParallel)
                {
                    continue;
                }

                var intersectionDistance = intersectionPoint.DistanceTo(trackedCanvasPoint);

                switch (intersectionCode)
                {
                    case IntersectionCode.OnA:

                        results.Add(new ExtendTrimToolIntersectionResult(ExtendTrimToolBehavior.Extend, sourceEntity, sourceSide, destinationEntity, intersectionCode, intersectionPoint, intersectionDistance));
                        break;

                    case IntersectionCode.NotOnAorB:

                        // Junction extends need the flag and a first or last destination segment;
                        // break leaves the switch without adding anything.
                        var index = destinationPoly.Segments.IndexOf(destinationSegment);

                        if (!isJunctionsEnabled)
                        {
                            break;
                        }

                        if (index != 0 && index != destinationPoly.Segments.Count() - 1)
                        {
                            break;
                        }

                        results.Add(new ExtendTrimToolIntersectionResult(ExtendTrimToolBehavior.Extend, sourceEntity, sourceSide, destinationEntity, intersectionCode, intersectionPoint, intersectionDistance, true));

                        break;

                    default:

                        continue;
                }
            }

            // Candidates on the destination rank first, then trims before extends because false
            // sorts before true, then distance and non-junction. Example: a trim at distance 5
            // beats an OnA extend at distance 1.
            return results.OrderByDescending(r => r.IntersectionCode == IntersectionCode.OnA || r.IntersectionCode == IntersectionCode.OnAandB)
                .ThenBy(r => r.Behavior == ExtendTrimToolBehavior.Extend)

                .ThenBy(r => r.IntersectionDistance)
                .ThenBy(r => r.IsJunction)
                .FirstOrDefault();
        }

        #endregion

        #region ArcEntity

        /// <summary>
        /// Takes no junction flag. The arc is widened to its full circle and intersected with the
        /// destination poly; the point nearest the cursor wins, and it is a Trim if it lies on the
        /// arc within 0.001, else an Extend. Returns null when the circle misses the destination.
        /// </summary>
        private static ExtendTrimToolIntersectionResult ExtendTrim(ArcEntity sourceEntity, ContinuousEntity destinationEntity, Poly2d destinationPoly, Point2d trackedCanvasPoint, List<ExtendTrimToolIntersectionResult> previousResults = null)
        {
            var circleGeometry = ArcHelper.ToCircle(sourceEntity.Geometry);

            var intersectionPoint = circleGeometry.GetIntersectionTvals(destinationPoly, 0.001)
                .Select(t => circleGeometry.AtT(t))

                .Select(p => new
                {
                    Point = p,

                    Distance = p.DistanceTo(trackedCanvasPoint),

                    Behavior = sourceEntity.Geometry.PointIsOnArc(p, 0.001) ? ExtendTrimToolBehavior.Trim : ExtendTrimToolBehavior.Extend
                })
                .OrderBy(a => a.Distance)
                .FirstOrDefault();

            if (intersectionPoint == null)
            {
                return null;
            }

            // For a trim, the side of any remembered result for this source is reused, Extend or
            // Trim; otherwise the arc end nearer the hit is used.
            var sourceSide = intersectionPoint.Behavior == ExtendTrimToolBehavior.Trim
                ? previousResults?
                    .FirstOrDefault(r => r.SourceEntity.References(sourceEntity))?
                    .SourceSide ?? DetermineSourceSide(sourceEntity, intersectionPoint.Point)
                : DetermineSourceSide(sourceEntity, intersectionPoint.Point);

            // Arc results reuse these codes so they sort like the other overloads: Trim as
            // collinear, Extend as a junction (on neither segment).
            var intersectionCode = intersectionPoint.Behavior == ExtendTrimToolBehavior.Extend ? IntersectionCode.NotOnAorB : IntersectionCode.InputWasCollinear;

            return new ExtendTrimToolIntersectionResult(intersectionPoint.Behavior, sourceEntity, sourceSide, destinationEntity, intersectionCode, intersectionPoint.Point, intersectionPoint.Distance);
        }
        #endregion

        #region ContinuousEntity

        /// <summary>
        /// Routes each source to its overload: splines, Beziers and Bezier groups share the curve
        /// overload, and arcs drop the junction flag. Other types, such as circles, give null.
        /// </summary>
        private static ExtendTrimToolIntersectionResult ExtendTrim(
            ContinuousEntity sourceEntity,
            ContinuousEntity destinationEntity,
            Poly2d destinationPoly,
            Point2d trackedCanvasPoint,
            bool isJunctionsEnabled,
            List<ExtendTrimToolIntersectionResult> previousResults = null)
        {
            switch (sourceEntity)
            {
                case LineEntity lineEntity:
                    return ExtendTrim(lineEntity,
                        destinationEntity,
                        destinationPoly,
                        trackedCanvasPoint,
                        isJunctionsEnabled, previousResults);
                case PolyEntity polyEntity:
                    return ExtendTrim(polyEntity,
                        destinationEntity,
                        destinationPoly,
                        trackedCanvasPoint,
                        isJunctionsEnabled, previousResults);
                case SplineEntity splineEntity:
                    return ExtendTrim((CurveEntity)splineEntity,
                        destinationEntity,
                        destinationPoly,
                        trackedCanvasPoint,
                        isJunctionsEnabled, previousResults);
                case BezierEntity beizerEntity:
                    return ExtendTrim((CurveEntity)beizerEntity,
                        destinationEntity,
                        destinationPoly,
                        trackedCanvasPoint,
                        isJunctionsEnabled, previousResults);
                case BezierGroupEntity beizerGroupEntity:
                    return ExtendTrim((CurveEntity)beizerGroupEntity,
                        destinationEntity,
                        destinationPoly,
                        trackedCanvasPoint,
                        isJunctionsEnabled, previousResults);
                case ArcEntity arcEntity:
                    return ExtendTrim(arcEntity,
                        destinationEntity,
                        destinationPoly,
                        trackedCanvasPoint,
                        previousResults);
            }

            return null;
        }
        /// <summary>
        /// Gets a list of <see cref="ExtendTrimToolIntersectionResult"/>'s until all source <see cref="ContinuousEntity"/>'s have been processed.
        /// </summary>
        /// <param name="entities">The source <see cref="ContinuousEntity"/>'s (lines, arcs, polys, etc.)</param>
        /// <param name="destinationEntity">The detected entity.</param>
        private IEnumerable<ExtendTrimToolIntersectionResult> GetIntersectionResults(
            IEnumerable<ContinuousEntity> entities,
            ContinuousEntity destinationEntity)
        {
            // Interpolating the poly allow better accuracy when doing intersections.
            var destinationPoly = destinationEntity.GetInterpolatedPoly(0.04);

            // Every source is computed against the same cursor point and remembered results;
            // sources with no usable result are silently skipped.
            foreach (var entity in entities)
            {
                var closestResult = ExtendTrim(entity, destinationEntity, destinationPoly, InputEventManager.TrackedCanvasPoint.ToPoint2d(), _isJunctionsEnabled, _intersectionResults);

                // A result counts only if it produces a new entity at least 0.0195 long whose
                // length also differs from the original by at least 0.0195. Example: original
                // 10.00 and new 10.01 differ by 0.01, so the result is dropped as a no-op.
                if (closestResult?.NewSourceEntity is ContinuousEntity newEntity)
                {
                    // Do not allow < minimum length.
                    if (!(newEntity.GetArcLength() < 0.0195) && !(Math.Abs(newEntity.GetArcLength() - closestResult.SourceEntity.GetArcLength()) < 0.0195))
                    {
                        // If an ExtendTrimToolIntersectionResult.Extend is found, we need to wipe the _intersectionResults so it can create new ones.
                        // Extend-Trim-Extend on another piece of entity can cause conflicting state.
                        if (closestResult.Behavior == ExtendTrimToolBehavior.Extend)
                        {
                            _intersectionResults = null;
                        }

                        yield return closestResult;
                        // Process next source entity.
                    }
                }
            }
        }

        /// <summary>
        /// Guards run in order. Busy, nothing hovered, Shift held or preview off clears everything;
        /// corner mode hands off to CornerModePreview; and hovering a selected entity clears the
        /// preview.
        /// </summary>
        private void PreviewExtendTrim()
        {
            if (IsBusy || SelectionAssistant.ClosestEntity == null || CurrentModifierFlags.HasFlag(ModifierFlags.Shift) || !_isShowingPreview)
            {
                ClearPreview();
                return;
            }

            if (IsCornerModeActive)
            {
                CornerModePreview();
                return;
            }

            if (EntitySelectionStates.ContainsKey(SelectionAssistant.ClosestEntity.PersistentId) && EntitySelectionStates[SelectionAssistant.ClosestEntity.PersistentId])
            {
                ClearPreview();
                return;
            }

            // Closed entities, circles, ellipses and rectangles are never sources.
            var sourceEntities = GetSelectedEntities<ContinuousEntity>()
                .Where(e => !IsClosedEntity(e) && !(e is CircleEntity) && !(e is EllipseEntity) && !(e is RectangleEntity));

            var results = GetIntersectionResults(sourceEntities, (ContinuousEntity) SelectionAssistant.ClosestEntity).ToList();

            if (results.Count == 0)
            {
                ClearPreview();
                return;
            }

            // Only the first non-empty set is remembered, so trim sides stay fixed until something
            // resets the field.
            if (_intersectionResults == null)
            {
                _intersectionResults = results;
            }

            var newEntities = new List<Quaneren.Core.Entities.Entity>();

            // Each original is hidden while its replacement is drawn in the preview; ClearPreview
            // shows the originals again.
            foreach (var result in results)
            {
                newEntities.Add(result.NewSourceEntity);

                // Hide the existing entity.
                if (EntityVisuals.ContainsKey(result.SourceEntity))
                {
                    ChangeEntityVisibility(EntityVisuals[result.SourceEntity], false);
                }
            }

            Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), newEntities, PreviewBuildOptions, true, true, 1.0f, true));
        }

        /// <summary>
        /// Corner mode previews only while one of the two selected entities is hovered; otherwise
        /// hidden entities are restored and the preview removed. Each selected entity is then
        /// trimmed or extended against the other.
        /// </summary>
        private void CornerModePreview()
        {
            if (!(EntitySelectionStates.ContainsKey(SelectionAssistant.ClosestEntity.PersistentId) && EntitySelectionStates[SelectionAssistant.ClosestEntity.PersistentId]))

            {
                RestoreHiddenEntities();
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
                return;
            }

            if (!_isShowingPreview)
            {
                return;
            }

            var selectedEntities = GetSelectedEntities<ContinuousEntity>().ToList();

            // Corner results need exactly two selected entities.
            if (selectedEntities.Count != 2)
            {
                return;
            }

            var (firstResult, secondResult) = GetCornerIntersectionResults(selectedEntities[0], selectedEntities[1]);

            if (firstResult == null && secondResult == null)
            {
                RestoreHiddenEntities();
                Canvas.RequestChanges(new DestroyVisualPreviewParameter());
                return;
            }

            var newEntities = new List<Quaneren.Core.Entities.Entity>();

            foreach (var result in new[] {firstResult, secondResult})
            {

                // Either side of the corner may be missing; only results with a new entity are
                // previewed.
                if (result?.NewSourceEntity == null) continue;
                newEntities.Add(result.NewSourceEntity);

                // Hide the existing entity.
                if (EntityVisuals.ContainsKey(result.SourceEntity))
                {
                    ChangeEntityVisibility(EntityVisuals[result.SourceEntity], false);
                }
            }

            // No rebuild is requested when neither side produced a new entity.
            if (newEntities.Any())
            {
                Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), newEntities, PreviewBuildOptions, true, true, 1.0f, true));
            }
        }

        /// <summary>
        /// Each entity is computed against the other's interpolated poly using the same cursor
        /// point. No previous results are passed, so corner mode never reuses remembered trim
        /// sides.
        /// </summary>
        private (ExtendTrimToolIntersectionResult first, ExtendTrimToolIntersectionResult second) GetCornerIntersectionResults(ContinuousEntity first, ContinuousEntity second)
        {
            // Interpolating the poly allow better accuracy when doing intersections.
            var destinationPoly = second.GetInterpolatedPoly(0.04);
            var resultPoint = ExtendTrim(first, second, destinationPoly, InputEventManager.TrackedCanvasPoint.ToPoint2d(),
                _isJunctionsEnabled);
            // Interpolating the poly allow better accuracy when doing intersections.
            destinationPoly = first.GetInterpolatedPoly(0.04);

            var secondResult = ExtendTrim(second, first, destinationPoly,
                InputEventManager.TrackedCanvasPoint.ToPoint2d(),
                _isJunctionsEnabled);

            return (resultPoint, secondResult);
        }


        #endregion

        #region Event Handlers

        private void SelectionAssistant_ClosestEntityChanged(object sender, EventArgs e)
        {
            PreviewExtendTrim();
        }

        private void ExtendTrimPressed(ProfileData data)
        {
            // && binds tighter than ||: the press is ignored when busy, or when nothing is hovered
            // and nothing is selected.
            if (IsBusy || SelectionAssistant.ClosestEntity == null && !GetSelectedEntities<ContinuousEntity>().Any())
            {
                return;
            }

            // Release only edits when this ButtonPressed state is current.
            CurrentState = new ButtonPressed(true);
        }

        /// <summary>
        /// Gets the <see cref="Profile"/> for <see cref="ExtendTrimPressed"/>.
        /// </summary>
        public IEnumerable<Core.Inputs.Profile> ExtendTrimPressedProfiles
        {
            get
            {
                // Plain left press, or a left press with exactly one Shift key down.
                yield return new MouseProfile(nameof(ExtendTrimPressed), MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile(nameof(ExtendTrimPressed), MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftShift, Key.RightShift }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Same 0.0195 minimum as the other length checks; the cast assumes the entity is
        /// continuous.
        /// </summary>
        private static bool IsMeetingMinimumLengthRequirement(Quaneren.Core.Entities.Entity entity)
        {
            return ((ContinuousEntity) entity).GetArcLength() >= 0.0195;
        }

        /// <summary>
        /// Each failed guard returns to idle without editing: a marquee selection in progress,
        /// Shift held, no prior press, nothing hovered, or nothing selected.
        /// </summary>
        private void ExtendTrimReleased(ProfileData data)
        {
            if (CurrentState is MarqueeSelecting)
            {
                return;
            }

            if (CurrentModifierFlags.HasFlag(ModifierFlags.Shift))
            {
                Idle();
                return;
            }

            if (!(CurrentState is ButtonPressed))
            {
                Idle();
                return;
            }

            if (SelectionAssistant.ClosestEntity == null)
            {
                Idle();
                return;
            }

            var sourceEntities = GetSelectedEntities<ContinuousEntity>().ToList();

            if (!sourceEntities.Any())
            {
                Idle();
                return;
            }

            List<ExtendTrimToolIntersectionResult> results;

            if (IsCornerModeActive)
            {
                // In corner mode the hovered entity must be one of the selection and exactly two
                // entities must be selected.
                if (!(EntitySelectionStates.ContainsKey(SelectionAssistant.ClosestEntity.PersistentId) && EntitySelectionStates[SelectionAssistant.ClosestEntity.PersistentId]) ||
                    sourceEntities.Count != 2)
                {
                    Idle();
                    return;
                }

                var (firstResult, secondResult) = GetCornerIntersectionResults(sourceEntities[0], sourceEntities[1]);
                results = new List<ExtendTrimToolIntersectionResult>();
                // Corner results only need a new entity of at least 0.0195; unlike
                // GetIntersectionResults there is no check against the original length.
                if (firstResult?.SourceEntity != null)
                {
                    if (firstResult.NewSourceEntity is ContinuousEntity entity && entity.GetArcLength() >= 0.0195)
                    {
                        results.Add(firstResult);
                    }
                }

                if (secondResult?.SourceEntity != null)
                {
                    if (secondResult.NewSourceEntity is ContinuousEntity entity && entity.GetArcLength() >= 0.0195)
                    {
                        results.Add(secondResult);
                    }
                }
            }
            else
            {
                results = GetIntersectionResults(sourceEntities, (ContinuousEntity) SelectionAssistant.ClosestEntity).ToList();
            }

            // An empty result set ends the gesture without changing any entity.
            if (results.Count == 0)
            {
                // Dispatcher is needed as states cannot change in reaction to data binding.
                Canvas.Dispatcher?.BeginInvoke(new System.Action(Idle));
                return;
            }

            // All results' originals are removed, while replacements are filtered by minimum
            // length again before being added.
            var oldEntities = results.Select(r => r.SourceEntity).ToReadOnly();

            // Do not allow < minimum length.
            var newEntities = results.Select(r => r.NewSourceEntity)
                .Where(IsMeetingMinimumLengthRequirement)
                .ToReadOnly();

            // The report bundles the results with the old and new entity lists for the
            // replacement.
            var report = new ExtendTrimToolReport(results, oldEntities, newEntities);

            // Old entities are swapped for new ones in one change; its completion reaches
            // Editor_ChangesCompleted, which resets the remembered results.
            ReplaceEntities(oldEntities, newEntities, report, false, true);
        }

        /// <summary>
        /// Gets the <see cref="Profile"/> for <see cref="ExtendTrimReleased"/>.
        /// </summary>
        public IEnumerable<Core.Inputs.Profile> ExtendTrimReleasedProfiles
        {
            get
            {
                // Left button release with no modifier, or with one, two or three of any
                // modifiers, all route to ExtendTrimReleased.
                yield return new MouseProfile(nameof(ExtendTrimReleased), MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile(nameof(ExtendTrimReleased), MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.One);
                yield return new ModifierMouseProfile(nameof(ExtendTrimReleased), MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Two);
                yield return new ModifierMouseProfile(nameof(ExtendTrimReleased), MouseEvent.MouseUp, MouseButton.Left, ModifierMouseProfile.AllModifiers, ModifierKeyState.Three);
            }
        }

        /// <summary>
        /// Accepting does nothing and CanAccept is always false; edits are applied only on mouse
        /// release.
        /// </summary>
        protected override void Accept(ProfileData data = null)
        {

        }

        protected override bool CanAccept()
        {
            return false;
        }

        /// <summary>
        /// Switches the editor's editing tool to the ExtendTrimTool type in the parent namespace.
        /// </summary>
        private void EnableAdvanceUserMode()
        {
            ((IPatternEditor)Editor).EditingSource.EditingToolType = typeof(Quaneren.Presentation.Pattern.Tools.Editing.ExtendTrimTool);
        }

        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public RelayCommand EnableAdvanceUserModeCommand => _enableAdvanceUserModeCommand ?? (_enableAdvanceUserModeCommand = new RelayCommand(EnableAdvanceUserMode));

        #endregion
    }
}
