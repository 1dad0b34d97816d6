/*
 * Lets the user extend or trim continuous entities to where they meet other entities, or cut away
 * one piece of an entity between break points. Whenever the selection, an option or the pattern
 * changes, RebuildVisuals works out intersection point visuals for the one or two selected usable
 * entities and swaps them into the canvas. It then rebuilds the spatial grid used for hover hits
 * and may split the selected entity into hoverable segment visuals. Mouse moves run DetectHovered,
 * which tries intersection points first (optionally previewing the result) and segments second; a
 * press followed by a left release applies the hovered change through ReplaceEntity or
 * ReplaceEntities. Option flags are copied from Settings in the constructor and written back in
 * Cleanup, and _supportedEntities must hold each interactive continuous entity's cached line
 * segments before any visuals are built.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Entities.Extends;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Actions;
using Quaneren.Presentation.Pattern.Parameters;
using Quaneren.Presentation.Pattern.Properties;
using Quaneren.Presentation.Pattern.States;
using GalaSoft.MvvmLight.CommandWpf;
using SharpDX;
using SharpDX.Direct2D1;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CoreResources = Quaneren.Presentation.Core.Properties.Resources;
using DashStyle = SharpDX.Direct2D1.DashStyle;

namespace Quaneren.Presentation.Pattern.Tools.Editing
{
    public class ExtendTrimTool : EditingTool
    {
        /// <summary>
        /// Setup order matters. Input profiles and actions are registered first. The option fields
        /// are then loaded, and the segment cache is filled before RebuildVisuals runs, because
        /// every build path indexes _supportedEntities by entity. Geometry points are dimmed last,
        /// after the visuals exist.
        /// </summary>
        public ExtendTrimTool(IEditor editor) : base(editor, "https://help.example/docs/pattern-editor/design-tab/edit-tools/extend-trim?section=advanced-extend-trim", EditingToolFlags.ChangePanelContent | EditingToolFlags.ChangePanelContentToThis | EditingToolFlags.DeselectUnusableEntityTypes | EditingToolFlags.AllowEntitySelection | EditingToolFlags.DimUnusableEntityTypes, 2, SelectionVisibilityFlags.GeometryPointsExceptHandles)
        {
            Settings = GetSettings<ExtendTrimToolSettings>(true);
            // Records in the shared pattern editor settings that the advanced variant is active;
            // EnableNormalUserMode switches the editor to the ExtendTrimLegacy tool type.
            Settings.SettingsSource.PatternEditorSettings.UseAdvancedExtendTrimTool = true;

            // Each profile set is bound to its handler: digit keys D1 to D7 go to ChangeOptions,
            // and mouse move, mouse down and left mouse up, each with or without one Ctrl key, go
            // to hover, press and click detection.
            ProfileManager.AddProfiles(ChangeOptionsProfiles, ChangeOptions);
            ProfileManager.AddProfiles(DetectHoveredProfiles, DetectHovered);
            ProfileManager.AddProfiles(DetectPressedProfiles, DetectPressed);
            ProfileManager.AddProfiles(DetectClickedProfiles, DetectClicked);

            SelectionAssistant.InstallDefaultSelectionActions(this);
            SelectionCenterPoint.IsEnabled = false;

            // Clipboard, remove, break-at-corners and flip actions stay available while this tool
            // is active.
            InstallAction(new CutEntities(editor, false));
            InstallAction(new CopyEntities(editor, false));
            InstallAction(new PasteEntities(editor, false));
            InstallAction(new ClearPseudoClipboard(editor, false));
            InstallAction(new RemoveEntities(editor));
            InstallAction(new BreakAtCorners(editor));
            InstallAction(new FlipEntitiesHorizontal(editor));
            InstallAction(new FlipEntitiesVertical(editor));

            // Copy over current settings on load
            _isExtendingAllowed = Settings.IsExtendingAllowed;
            // The backing fields are assigned directly rather than through the properties, because
            // every property setter calls RebuildVisuals, and that would run once per flag before
            // the segment cache below exists.
            _isExtendingToRayAllowed = Settings.IsExtendingToRayAllowed;
            _isTrimmingAllowed = Settings.IsTrimmingAllowed;
            _isTrimmingToRayAllowed = Settings.IsTrimmingToRayAllowed;
            _segmentTrimmingMode = Settings.SegmentTrimmingMode;
            _isDirectionInvertingAllowed = Settings.IsDirectionInvertingAllowed;
            _isShowingPreview = Settings.IsShowingPreview;
            _isAutomaticallyClosing = Settings.IsAutomaticallyClosing;

            // Editor_SelectedChanged treats an empty _supportedEntities as the tool not being
            // started yet, so this fill also enables rebuilds on selection changes.
            BuildSupportedEntityDictionary();
            RebuildVisuals();
            DimUnusableGeometryPoints(true);
        }

        /// <summary>
        /// Undoes every visual change the tool made (cursor text, dimmed points, ray highlight,
        /// intersection dots, segment visuals) before the option fields are written back to
        /// Settings, so the next tool starts from the normal look.
        /// </summary>
        public override void Cleanup()
        {
            CursorInformationText = string.Empty;
            IsCursorInformationVisible = false;

            DimUnusableGeometryPoints(false);
            // Only acts if a ray-type intersection point is still hovered; otherwise it returns at
            // once.
            HighlightDestinationForRayIntersection(false);
            ClearIntersectionPointVisuals();
            DisposeSegmentVisuals();

            // Copy settings back to parent when exiting
            Settings.IsExtendingAllowed = _isExtendingAllowed;
            Settings.IsExtendingToRayAllowed = _isExtendingToRayAllowed;
            Settings.IsTrimmingAllowed = _isTrimmingAllowed;
            Settings.IsTrimmingToRayAllowed = _isTrimmingToRayAllowed;
            Settings.SegmentTrimmingMode = _segmentTrimmingMode;
            Settings.IsDirectionInvertingAllowed = _isDirectionInvertingAllowed;
            Settings.IsShowingPreview = _isShowingPreview;
            Settings.IsAutomaticallyClosing = _isAutomaticallyClosing;

            // Base cleanup runs last, after this tool's render descriptions have been removed from
            // the canvas.
            base.Cleanup();
        }

        public override string Name
        {
            get { return CoreResources.ExtendTool; }
        }

        public override string Description
        {
            get
            {
                return CoreResources.ExtendToolDescription;
            }
        }

        public override string ImageName
        {
            get { return "Extend"; }
        }

        public ExtendTrimToolSettings Settings { get;}

        /// <summary>
        /// Dot radius in view pixels, scaled for the display. For example, at 1.5 pixels per DIP
        /// the radius is 6.75, and together with the padding below the hover threshold becomes 6.75
        /// + 3 = 9.75 pixels.
        /// </summary>
        public float IntersectionPointSize => (float)(4.5 * Canvas.DpiScale.PixelsPerDip);

        /// <summary>
        /// Extra pixels beyond the dot radius that still count as hovering a dot in
        /// DetectIntersectionPointHovered.
        /// </summary>
        public float IntersectionPointHoverPadding => (float)(2 * Canvas.DpiScale.PixelsPerDip);

        /// <summary>
        /// Cache of each interactive continuous entity's geometry as straight line segments. Poly
        /// entities use their own segments; every other type is interpolated into a poly first. It
        /// is a concurrent dictionary because BuildSupportedEntityDictionary fills it from
        /// Parallel.ForEach.
        /// </summary>
        private readonly ConcurrentDictionary<ContinuousEntity, ReadOnlyCollection<Line2d>> _supportedEntities = new ConcurrentDictionary<ContinuousEntity, ReadOnlyCollection<Line2d>>();

        /// <summary>
        /// Dots currently added to the canvas; SwapVisualsAndBuildDetectionGrid replaces them as a
        /// whole on each rebuild.
        /// </summary>
        private readonly List<ExtendTrimIntersectionPointVisual> _intersectionPointVisuals = new List<ExtendTrimIntersectionPointVisual>();
        /// <summary>
        /// Holds the pair of visuals built for a two-entity preview, so that a click can reuse
        /// their generated entities instead of building them again.
        /// </summary>
        private readonly List<ExtendTrimIntersectionPointVisual> _specialIntersectionPointVisuals = new List<ExtendTrimIntersectionPointVisual>();
        /// <summary>
        /// Rebuilt from the interactive dots in _intersectionPointVisuals; it is null until the
        /// first BuildDetectionGrid call.
        /// </summary>
        private SpatialGrid<ExtendTrimIntersectionPointVisual> _spatialGrid;
        private ExtendTrimIntersectionPointVisual _hoveredIntersectionPointVisual;

        /// <summary>
        /// Holds the selected entity split into segment visuals; it is non-null only after
        /// BuildSegmentVisuals found at least two pieces. _hoveredSegmentVisual is always one of
        /// its visuals or null.
        /// </summary>
        private ExtendTrimSegmentedEntityContainer _segmentedEntityContainer;
        private EntityVisual _hoveredSegmentVisual;

        private bool _isExtendingAllowed;
        private bool _isExtendingToRayAllowed;
        private bool _isTrimmingAllowed;
        private bool _isTrimmingToRayAllowed;
        private ExtendTrimSegmentTrimmingMode _segmentTrimmingMode;
        private bool _isDirectionInvertingAllowed;

        /// <summary>
        /// Every option setter stores the value and then calls RebuildVisuals. The result of Set is
        /// ignored, so assigning an unchanged value still recomputes all intersection points.
        /// </summary>
        public bool IsExtendingAllowed
        {
            get { return _isExtendingAllowed; }
            set
            {
                Set(() => IsExtendingAllowed, ref _isExtendingAllowed, value);
                RebuildVisuals();
            }
        }

        public bool IsExtendingToRayAllowed
        {
            get { return _isExtendingToRayAllowed; }
            set
            {
                Set(() => IsExtendingToRayAllowed, ref _isExtendingToRayAllowed, value);
                RebuildVisuals();
            }
        }

        public bool IsTrimmingAllowed
        {
            get { return _isTrimmingAllowed; }
            set
            {
                Set(() => IsTrimmingAllowed, ref _isTrimmingAllowed, value);
                RebuildVisuals();
            }
        }

        public bool IsTrimmingToRayAllowed
        {
            get { return _isTrimmingToRayAllowed; }
            set
            {
                Set(() => IsTrimmingToRayAllowed, ref _isTrimmingToRayAllowed, value);
                RebuildVisuals();
            }
        }

        public ExtendTrimSegmentTrimmingMode SegmentTrimmingMode
        {
            get { return _segmentTrimmingMode; }
            set
            {
                Set(() => SegmentTrimmingMode, ref _segmentTrimmingMode, value);
                RebuildVisuals();
            }
        }

        public bool IsDirectionInvertingAllowed
        {
            get { return _isDirectionInvertingAllowed; }
            set
            {
                Set(() => IsDirectionInvertingAllowed, ref _isDirectionInvertingAllowed, value);
                RebuildVisuals();
            }
        }

        /// <summary>
        /// Recolors the shape elements of the geometry points of every interactive entity the tool
        /// can use. True applies the Disabled brush, and false applies the normal GeometryPoint
        /// brush again. Render elements that are not ShapeElement are left unchanged.
        /// </summary>
        private void DimUnusableGeometryPoints(bool isDimmed)
        {
            // Dim out unusable geometry
            var strokeBrushIndex = Editor.Brushes.Common[isDimmed ? PatternBrush.Disabled : PatternBrush.GeometryPoint];

            // Go over all the geometry points of the entities this tool works on
            foreach (var renderElement in EntityVisuals.Interactive
                .Where(entity => IsEntityTypeUsable(entity))
                .SelectMany(entity => EntityVisuals[entity].GeometryPoints, (entity, geometryPoint) => new { entity, geometryPoint })
                .SelectMany(a => a.geometryPoint.RenderDescriptions, (a, renderDescription) => new { a, renderDescription })
                .Select(a => new { a, element = a.renderDescription.Element as ShapeElement })
                .Where(a => a.element != null)
                .Select(a => a.element))
            {
                renderElement.Brush = strokeBrushIndex;
            }
        }

        /// <summary>
        /// Only continuous entities take part. This predicate also filters the selection everywhere
        /// in the tool and is the selection assistant's filter.
        /// </summary>
        protected override bool IsEntityTypeUsable(Entity entity)
        {
            return entity is ContinuousEntity;
        }

        /// <summary>
        /// The selection assistant only detects entities and skips interactive points, leaving
        /// point hovering to this tool's own spatial grid.
        /// </summary>
        public override SelectionAssistantConfiguration GetSelectionAssistantConfiguration() => new SelectionAssistantConfiguration
        {
            AssistantMode = SelectionAssistantMode.DetectionOnly,
            FilterFunction = IsEntityTypeUsable,
            DetectInteractivePoints = false
        };

        /// <summary>
        /// After a pan or zoom, the grid is rebuilt and hover detection runs again, because the
        /// hover threshold is measured in view pixels and the same cursor now maps to a different
        /// canvas point.
        /// </summary>
        protected override void Viewer_ViewChanged(object sender, EventArgs e)
        {
            base.Viewer_ViewChanged(sender, e);

            BuildDetectionGrid();
            DetectHovered();
        }

        /// <summary>
        /// Clears and refills the cache from scratch, one entity per parallel task. Non-poly
        /// entities are flattened with a step of 0.04, so a circle becomes many short line
        /// segments. TryAdd leaves the first entry if an entity appears twice.
        /// </summary>
        private void BuildSupportedEntityDictionary()
        {
            _supportedEntities.Clear();

            Parallel.ForEach(EntityVisuals.Interactive.OfType<ContinuousEntity>(), entity =>
            {
                var geometry = entity is PolyEntity ? ((PolyEntity)entity).Geometry : entity.GetInterpolatedPoly(0.04);
                _supportedEntities.TryAdd(entity, geometry.Segments.ToList().AsReadOnly());
            });
        }

        /// <summary>
        /// Removes the dots from the canvas and empties the list without rebuilding the spatial
        /// grid; callers that need hover detection afterwards must rebuild it themselves.
        /// </summary>
        private void ClearIntersectionPointVisuals()
        {
            if (!_intersectionPointVisuals.Any())
            {
                return; // Nothing to do
            }

            Canvas.RemoveRenderDescriptions(_intersectionPointVisuals.SelectMany(v => v.RenderDescriptions), true);
            _intersectionPointVisuals.Clear();
        }

        /// <summary>
        /// Decides whether a destination may be extended past its ends as a ray. Circles, ellipses
        /// and rectangles never qualify. A poly or spline fails when it is closed or its start lies
        /// within 0.011 of its end, so a poly whose ends are 0.005 apart counts as closed. All
        /// other continuous types qualify.
        /// </summary>
        private static bool CanEntityBeUsedAsRay(ContinuousEntity entity)
        {
            // We can never use these as a ray
            switch (entity)
            {
                case CircleEntity _:
                case EllipseEntity _:
                case RectangleEntity _:
                    return false;
                // Polys and splines can only be used when not closed
                case PolyEntity poly when poly.IsClosed || poly.Start.IsWithinCircle(poly.End, 0.011):
                case SplineEntity spline when spline.IsClosed || spline.Start.IsWithinCircle(spline.End, 0.011):
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a dot as an ellipse with both radii equal to IntersectionPointSize. An override
        /// of -1 means that the parameters' stroke brush is used; any other value replaces that
        /// stroke brush.
        /// </summary>
        private RenderDescription BuildLargeDotRenderDescription(ExtendTrimIntersectionParameters parameters, Point2d point, int strokeBrushIndexOverride = -1)
        {
            return new RenderDescription(
                new EllipseElement(
                    new Ellipse(point.ToVector2(), IntersectionPointSize, IntersectionPointSize),
                    Matrix3x2.Identity,
                    strokeBrushIndexOverride != -1 ? strokeBrushIndexOverride : parameters.StrokeBrushIndex,
                    parameters.BackgroundBrushIndex,
                    BasicElementFlags.None))
            { ZOrder = PatternRenderingZOrders.IntersectionPoint };
        }

        /// <summary>
        /// Interactive dots use the normal stroke brush from the parameters.
        /// </summary>
        private IEnumerable<RenderDescription> GetPointRenderDescriptions(ExtendTrimIntersectionParameters parameters, Point2d point)
        {
            yield return BuildLargeDotRenderDescription(parameters, point, -1);
        }

        /// <summary>
        /// Non-interactive dots are drawn with the disabled brush, so they show where the shape is
        /// cut without being hoverable.
        /// </summary>
        private IEnumerable<RenderDescription> GetNonInteractivePointRenderDescriptions(ExtendTrimIntersectionParameters parameters, Point2d point)
        {
            yield return BuildLargeDotRenderDescription(parameters, point, parameters.DisabledBrushIndex);
        }

        /// <summary>
        /// Marks source types that have several segments or control points.
        /// GetSegmentIntersectionVisuals uses it to block a plain Extend on these types unless
        /// direction inverting is allowed.
        /// </summary>
        private static bool GetIsMultiPointEntity(ContinuousEntity entity)
        {
            // Only allow on poly and splines
            switch (entity)
            {
                case PolyEntity _:
                case SplineEntity _:
                case BezierEntity _:
                case BezierGroupEntity _:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the destination is a circle and the point lies on its
        /// circumference within 0.001. For example, with radius 5 centred on the origin, the point
        /// (3,4) is at distance 5, so the difference is 0 and the result is true.
        /// </summary>
        private static bool HasInvalidPointOnCircle(ContinuousEntity entity, Point2d intersectionPoint)
        {
            // When splines intersect with a circle it will create more intersections than the previewed point in the center of the circle
            if (entity is CircleEntity circleEntity)
            {
                var difference = Math.Abs((intersectionPoint - circleEntity.Center).Abs() - circleEntity.Radius);
                if (difference < 0.001)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Intersects one source segment with every segment of the destination and turns each hit
        /// into a visual. The intersection code chooses the behavior: OnAandB gives Trim, OnA gives
        /// TrimToRay, OnB gives Extend and NotOnAorB gives ExtendToRay, each gated by its option.
        /// Parallel and collinear inputs, and hits within 0.001 of the source's start or end,
        /// produce nothing. It is lazy, so the work runs as callers enumerate it.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> GetSegmentIntersectionVisuals(
            ExtendTrimIntersectionParameters parameters,
            ContinuousEntity entity,
            Line2d sourceSegment,
            SegmentPosition sourceSegmentPosition,
            KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>> entityToSegments)
        {
            for (var i = 0; i < entityToSegments.Value.Count; i++)
            {
                // Get intersection
                var point = default(Point2d);
                // The source segment is the receiver, so in the codes below A is the source
                // segment and B is the destination segment at index i.
                var code = sourceSegment.Intersection(entityToSegments.Value[i], out point);

                // Filter if the point is on the vertices of the source entity
                if (point.IsWithinCircle(entity.Start, 0.001) ||
                    point.IsWithinCircle(entity.End, 0.001))
                {
                    continue;
                }

                // The side tells later code which end of the source is changed: the first segment
                // maps to Start and the last to End. Middle segments and whole lines passed as
                // Other leave it null.
                ExtendTrimToolEntitySide? side = null;
                switch (sourceSegmentPosition)
                {
                    case SegmentPosition.First:
                        side = ExtendTrimToolEntitySide.Start;
                        break;
                    case SegmentPosition.Last:
                        side = ExtendTrimToolEntitySide.End;
                        break;
                    case SegmentPosition.Other:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("sourceSegmentPosition", sourceSegmentPosition, null);
                }

                switch (code)
                {
                    // Parallel lines or irrelevant intersection
                    case IntersectionCode.InputWasCollinear:
                    case IntersectionCode.InputWasParallel:
                        continue;
                    case IntersectionCode.OnA: // Point lies outside actual distance between source entity and destination
                        // Rays are taken only from the destination's first or last segment, since
                        // only those can be prolonged past an end. For a destination with 5
                        // segments, only i == 0 or i == 4 can give TrimToRay.
                        if (parameters.IsTrimmingToRayAllowed && CanEntityBeUsedAsRay(entityToSegments.Key) && (i == 0 || i == entityToSegments.Value.Count - 1))
                        {
                            yield return new ExtendTrimIntersectionPointVisual(
                                ExtendTrimToolBehavior.TrimToRay,
                                entity,
                                entityToSegments.Key,
                                code,
                                point,
                                GetPointRenderDescriptions(parameters, point),
                                true,
                                side);
                        }

                        break;
                    case IntersectionCode.OnAandB:
                        // Trimming is skipped when a spline source meets a circle at a point on
                        // the circle's circumference.
                        if (parameters.IsTrimmingAllowed && !(entity is SplineEntity && HasInvalidPointOnCircle(entityToSegments.Key, point)))
                        {
                            yield return new ExtendTrimIntersectionPointVisual(
                                ExtendTrimToolBehavior.Trim,
                                entity,
                                entityToSegments.Key,
                                code,
                                point,
                                GetPointRenderDescriptions(parameters, point),
                                true,
                                side);
                        }

                        break;
                    // Extend is allowed when extending is on, except for a poly, spline or bezier
                    // source while direction inverting is off. For example, with inverting off a
                    // poly source yields no Extend dot, and with inverting on it does.
                    case IntersectionCode.OnB when parameters.IsExtendingAllowed && !(!parameters.IsDirectionInvertingAllowed && GetIsMultiPointEntity(entity)):
                        yield return new ExtendTrimIntersectionPointVisual(
                            ExtendTrimToolBehavior.Extend,
                            entity,
                            entityToSegments.Key,
                            code,
                            point,
                            GetPointRenderDescriptions(parameters, point),
                            true,
                            side);
                        break; // Point lies outside distance between source entity and destination
                    // Extending to a ray needs the option, a destination that can act as a ray,
                    // and a hit on the destination's first or last segment, the same end rule as
                    // TrimToRay.
                    case IntersectionCode.NotOnAorB when parameters.IsExtendingToRayAllowed && CanEntityBeUsedAsRay(entityToSegments.Key) && (i == 0 || i == entityToSegments.Value.Count - 1):
                        {
                            // Do not allow direction inverting on curves if this is disabled
                            if (!parameters.IsDirectionInvertingAllowed)
                            {
                                // Disable visuals that will invert direction of curves
                                if (entityToSegments.Key is CurveEntity curveEntity)
                                {
                                    // Skips the hit when the unit direction from the destination's
                                    // start to the point matches its StartVector within 0.001. For
                                    // example, a start at (0,0) with StartVector (1,0) and a point
                                    // at (3,0) gives direction (1,0), so the point is skipped. The
                                    // end is checked the same way against the negated EndVector.
                                    var direction = (point - entityToSegments.Key.Start).Unit();
                                    var vector = entityToSegments.Key.StartVector;
                                    if (direction.IsWithinCircle(vector, 0.001))
                                    {
                                        continue;
                                    }

                                    direction = (point - entityToSegments.Key.End).Unit();
                                    vector = -entityToSegments.Key.EndVector;
                                    if (direction.IsWithinCircle(vector, 0.001))
                                    {
                                        continue;
                                    }
                                }

                                // And on source entities to prevent extending the overlapping vertices as well
                                if (entity is CurveEntity curveEntity2)
                                {
                                    // The same start and end direction test is applied to the
                                    // source entity itself when the source is a curve.
                                    var direction = (point - entity.Start).Unit();
                                    var vector = entity.StartVector;
                                    if (direction.IsWithinCircle(vector, 0.001))
                                    {
                                        continue;
                                    }

                                    direction = (point - entity.End).Unit();
                                    vector = -entity.EndVector;
                                    if (direction.IsWithinCircle(vector, 0.001))
                                    {
                                        continue;
                                    }
                                }
                            }


                            yield return new ExtendTrimIntersectionPointVisual(
                                ExtendTrimToolBehavior.ExtendToRay,
                                entity,
                                entityToSegments.Key,
                                code,
                                point,
                                GetPointRenderDescriptions(parameters, point),
                                true,
                                side);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Finds the exact curve-to-entity hits for trimming rather than using the flattened
        /// segments. Hits within 0.0195 of the source's start or end are dropped, and every
        /// remaining hit becomes a Trim with code OnAandB and no side.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> GetCurveIntersectionVisuals(
            ExtendTrimIntersectionParameters parameters,
            CurveEntity sourceEntity,
            ContinuousEntity destinationEntity
            )
        {
            // Never execute on line, use segments instead

            // Trimming
            if (parameters.IsTrimmingAllowed)
            {
                // Get intersection point visuals
                var points = sourceEntity.GetIntersectionPoints(destinationEntity, 0.001);
                foreach (var point in points)
                {
                    // Filter if the point is on the vertices of the source entity
                    if (point.IsWithinCircle(sourceEntity.Start, 0.0195) ||
                        point.IsWithinCircle(sourceEntity.End, 0.0195))
                    {
                        continue;
                    }

                    yield return new ExtendTrimIntersectionPointVisual(
                        ExtendTrimToolBehavior.Trim,
                        sourceEntity,
                        destinationEntity,
                        IntersectionCode.OnAandB,
                        point,
                        GetPointRenderDescriptions(parameters, point));
                }
            }
        }

        /// <summary>
        /// Intersects the destination, rebuilt as an open poly from its cached segments, with the
        /// arc's full circle. Hits within 0.0195 of the arc's start or end are dropped, and the
        /// rest become non-interactive Trim dots.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> GetArcIntersectionVisuals(
            ExtendTrimIntersectionParameters parameters,
            ArcEntity sourceEntity,
            Circle2d circleGeometry,
            ContinuousEntity destinationEntity,
            ReadOnlyCollection<Line2d> segments
            )
        {
            // Only trim
            if (parameters.IsTrimmingAllowed)
            {
                foreach (var point in new Poly2d(Poly2d.Unsegments(segments), false).Intersect(circleGeometry, 0.001))
                {
                    // Filter if the point is on the vertices of the source entity
                    if (point.IsWithinCircle(sourceEntity.Start, 0.0195) ||
                        point.IsWithinCircle(sourceEntity.End, 0.0195))
                    {
                        continue;
                    }

                    yield return new ExtendTrimIntersectionPointVisual(
                        ExtendTrimToolBehavior.Trim,
                        sourceEntity,
                        destinationEntity,
                        IntersectionCode.OnAandB,
                        point,
                        GetNonInteractivePointRenderDescriptions(parameters, point),
                        false);
                }
            }
        }

        /// <summary>
        /// Runs even when trimming is off, because BuildIntersectionVisualsFor only calls it when
        /// trimming is allowed. Circle parameters where it meets the destination poly are turned
        /// into points, and only hits near the circle's Start point are dropped, since a circle has
        /// no separate end.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> GetCircleIntersectionVisuals(
            ExtendTrimIntersectionParameters parameters,
            CircleEntity sourceEntity,
            ContinuousEntity destinationEntity,
            ReadOnlyCollection<Line2d> segments
            )
        {
            // Only trim
            var poly = new Poly2d(Poly2d.Unsegments(segments), false);
            var points = sourceEntity.Geometry.GetIntersectionTvals(poly, 0.001);
            foreach (var point in points.Select(t => sourceEntity.Geometry.AtT(t)))
            {
                // Filter if the point is on the start of the source entity
                if (point.IsWithinCircle(sourceEntity.Start, 0.0195))
                {
                    continue;
                }

                yield return new ExtendTrimIntersectionPointVisual(
                    ExtendTrimToolBehavior.Trim,
                    sourceEntity,
                    destinationEntity,
                    IntersectionCode.OnA,
                    point,
                    GetNonInteractivePointRenderDescriptions(parameters, point),
                    false);
            }
        }

        /// <summary>
        /// Works like the circle case, using the ellipse's parameter values, and drops only hits
        /// within 0.0195 of its Start point.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> GetEllipseIntersectionVisuals(
            ExtendTrimIntersectionParameters parameters,
            EllipseEntity sourceEntity,
            ContinuousEntity destinationEntity,
            ReadOnlyCollection<Line2d> segments
            )
        {
            // Only trim
            var poly = new Poly2d(Poly2d.Unsegments(segments), false);
            var points = sourceEntity.Geometry.GetIntersectionTvals(poly, 0.001);
            foreach (var point in points.Select(t => sourceEntity.Geometry.AtT(t)))
            {
                // Filter if the point is on the start of the source entity
                if (point.IsWithinCircle(sourceEntity.Start, 0.0195))
                {
                    continue;
                }

                yield return new ExtendTrimIntersectionPointVisual(
                    ExtendTrimToolBehavior.Trim,
                    sourceEntity,
                    destinationEntity,
                    IntersectionCode.OnA,
                    point,
                    GetNonInteractivePointRenderDescriptions(parameters, point),
                    false);
            }
        }

        /// <summary>
        /// Uses the rectangle's own exact intersection routine with the destination, and yields
        /// non-interactive Trim dots with code OnA.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> GetRectangleIntersectionVisuals(
            ExtendTrimIntersectionParameters parameters,
            RectangleEntity sourceEntity,
            ContinuousEntity destinationEntity
            )
        {
            // Only trim
            // Get intersection point visuals
            var points = sourceEntity.GetIntersectionPoints(destinationEntity, 0.001);
            foreach (var point in points)
            {
                // Filter if the point is on the vertices of the source entity
                if (point.IsWithinCircle(sourceEntity.Start, 0.0195) ||
                    point.IsWithinCircle(sourceEntity.End, 0.0195))
                {
                    continue;
                }

                yield return new ExtendTrimIntersectionPointVisual(
                    ExtendTrimToolBehavior.Trim,
                    sourceEntity,
                    destinationEntity,
                    IntersectionCode.OnA,
                    point,
                    GetNonInteractivePointRenderDescriptions(parameters, point),
                    false);
            }
        }

        /// <summary>
        /// Used only for closed polys. It intersects the whole poly with the destination and yields
        /// non-interactive Trim dots, so no extend or ray points come from a closed poly.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> GetClosedPolyIntersectionVisuals(
            ExtendTrimIntersectionParameters parameters,
            PolyEntity sourceEntity,
            ContinuousEntity destinationEntity
            )
        {
            // Only trim
            // Get intersection point visuals
            var points = sourceEntity.GetIntersectionPoints(destinationEntity, 0.001);
            foreach (var point in points)
            {
                // Filter if the point is on the vertices of the source entity
                if (point.IsWithinCircle(sourceEntity.Start, 0.0195) ||
                    point.IsWithinCircle(sourceEntity.End, 0.0195))
                {
                    continue;
                }

                yield return new ExtendTrimIntersectionPointVisual(
                    ExtendTrimToolBehavior.Trim,
                    sourceEntity,
                    destinationEntity,
                    IntersectionCode.OnA,
                    point,
                    GetNonInteractivePointRenderDescriptions(parameters, point),
                    false);
            }
        }

        /// <summary>
        /// Entities are compared by PersistentId, so any cached entity with the source's id is
        /// excluded, not only the same instance.
        /// </summary>
        private IEnumerable<KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>>> GetSupportedEntitiesExcept(ContinuousEntity entity) => _supportedEntities.Where(p => !p.Key.PersistentId.Equals(entity.PersistentId));

        /// <summary>
        /// Only interactive dots are indexed, each under the bounds of its destination entity over
        /// the whole pattern's bounds. A lookup returns candidates whose destination box covers the
        /// cursor, and DetectIntersectionPointHovered then picks the nearest one by pixel distance.
        /// </summary>
        private void BuildDetectionGrid()
        {
            // Build detection grid
            // Point is not in grid, use only AABB as detection since this is the bounding box of the shape we're trimming to, not the point itself.
            // We have to determine where our cursor is hovering over the shape.
            var visuals = _intersectionPointVisuals.Where(v => v.IsInteractive).ToList();
            _spatialGrid = new SpatialGrid<ExtendTrimIntersectionPointVisual>(EditingSource.EditablePattern.GetBounds(), visuals, v => v.DestinationEntity.GetBounds(), new Size(0.0195, 0.0195), 10);
        }

        /// <summary>
        /// Replaces the old dot render descriptions with the new ones in one canvas call, or adds
        /// or removes them when one side is empty. For example, with no old dots and 3 new ones it
        /// only adds. The list and the grid are then rebuilt, so hover detection sees only the new
        /// dots.
        /// </summary>
        private void SwapVisualsAndBuildDetectionGrid(ConcurrentBag<ExtendTrimIntersectionPointVisual> newVisuals)
        {
            // Only perform this after building intersection point visuals
            var oldDescriptions = _intersectionPointVisuals.SelectMany(v => v.RenderDescriptions).ToList();

            if (newVisuals.Any())
            {
                var newDescriptions = newVisuals.SelectMany(v => v.RenderDescriptions);
                if (oldDescriptions.Any())
                {
                    Canvas.ReplaceRenderDescriptions(oldDescriptions, newDescriptions, true);
                }
                else
                {
                    Canvas.AddRenderDescriptions(newDescriptions);
                }
            }
            else if (oldDescriptions.Any())
            {
                Canvas.RemoveRenderDescriptions(oldDescriptions, true);
            }

            _intersectionPointVisuals.Clear();
            _intersectionPointVisuals.AddRange(newVisuals);

            BuildDetectionGrid();
        }

        /// <summary>
        /// A line is passed as one whole segment with position Other, so its visuals carry no side.
        /// With a second selected entity, only that entity is intersected; otherwise every other
        /// cached entity is checked in parallel, and results are collected in a ConcurrentBag.
        /// </summary>
        private ConcurrentBag<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsForLine(
            ExtendTrimIntersectionParameters parameters,
            LineEntity entity,
            ContinuousEntity standaloneEntity
            )
        {
            var visuals = new ConcurrentBag<ExtendTrimIntersectionPointVisual>();
            if (standaloneEntity != null)
            {
                var entityToSegments = new KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>>(standaloneEntity, _supportedEntities[standaloneEntity]);
                foreach (var visual in GetSegmentIntersectionVisuals(parameters, entity, entity.Geometry, SegmentPosition.Other, entityToSegments))
                {
                    visuals.Add(visual);
                }
            }
            else
            {
                Parallel.ForEach(GetSupportedEntitiesExcept(entity), p =>
                {
                    foreach (var visual in GetSegmentIntersectionVisuals(parameters, entity, entity.Geometry, SegmentPosition.Other, p))
                    {
                        visuals.Add(visual);
                    }
                });
            }

            return visuals;
        }

        /// <summary>
        /// Walks the source entity's cached segments, marking the first one as First and the last
        /// as Last. In a one-segment poly the single segment ends up as Last, so its side is End.
        /// Extend and ExtendToRay hits on middle segments are dropped, because a poly can only grow
        /// from one of its ends.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsForPoly(
            ExtendTrimIntersectionParameters parameters,
            ContinuousEntity entity,
            KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>> entityToSegments
            )
        {
            // Build visuals
            foreach (var segment in _supportedEntities[entity])
            {
                // Check if this is the first and last segment of the content selection
                var position = SegmentPosition.Other;
                if (segment == _supportedEntities[entity].First())
                {
                    position = SegmentPosition.First;
                }

                if (segment == _supportedEntities[entity].Last())
                {
                    position = SegmentPosition.Last;
                }

                // Get all supported segments of this entity
                foreach (var visual in GetSegmentIntersectionVisuals(
                    parameters,
                    entity,
                    segment,
                    position,
                    entityToSegments))
                {
                    // Filter impossible combinations
                    if ((visual.Behavior == ExtendTrimToolBehavior.Extend || visual.Behavior == ExtendTrimToolBehavior.ExtendToRay) && position == SegmentPosition.Other)
                    {
                        continue;
                    }

                    yield return visual;
                }
            }
        }

        /// <summary>
        /// Collects the visuals for a poly source in a thread-safe bag.
        /// </summary>
        private ConcurrentBag<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsForPoly(
            ExtendTrimIntersectionParameters parameters,
            PolyEntity entity,
            ContinuousEntity standaloneEntity
            )
        {
            var visuals = new ConcurrentBag<ExtendTrimIntersectionPointVisual>();
            if (standaloneEntity != null)
            {
                // Get segments
                var entityToSegments = new KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>>(standaloneEntity, _supportedEntities[standaloneEntity]);
                var pointEntityToSegments = new KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>>(entity, _supportedEntities[entity]);

                foreach (var visual in BuildIntersectionVisualsForPoly(parameters, entity, entityToSegments))
                {
                    visuals.Add(visual);
                }

                foreach (var visual in BuildIntersectionVisualsForPoly(parameters, standaloneEntity, pointEntityToSegments))
                {
                    visuals.Add(visual);
                }
            }
            else
            {
                // Poly specific code, we don't want to find intersection points on lines that lie behind the poly itself
                if (entity.IsClosed)
                {
                    var polyBounds = entity.GetBounds();
                    Parallel.ForEach(GetSupportedEntitiesExcept(entity), p =>
                    {
                        // Fast filter for all unintersectable entities
                        if (!polyBounds.Intersects(p.Key.GetBounds()))
                        {
                            return;
                        }

                        foreach (var visual in GetClosedPolyIntersectionVisuals(parameters, entity, p.Key))
                        {
                            visuals.Add(visual);
                        }
                    });
                }
                else
                {
                    Parallel.ForEach(GetSupportedEntitiesExcept(entity), p =>
                    {
                        foreach (var visual in BuildIntersectionVisualsForPoly(parameters, entity, p))
                        {
                            visuals.Add(visual);
                        }
                    });
                }
            }

            return visuals;
        }

        /// <summary>
        /// Pairs every source segment with every destination segment and keeps only OnA hits as
        /// TrimToRay. Unlike the segment routine, it does not restrict which destination segment
        /// may be used.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> GetTrimToRayIntersectionVisuals(
            ExtendTrimIntersectionParameters parameters,
            CurveEntity entity,
            ReadOnlyCollection<Line2d> entitySegments,
            KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>> entityToSegments
            )
        {
            // Trim to ray
            if (parameters.IsTrimmingToRayAllowed)
            {
                foreach (var entitySegment in entitySegments)
                {
                    foreach (var destinationSegment in entityToSegments.Value)
                    {
                        // Get intersection
                        var point = default(Point2d);
                        var code = entitySegment.Intersection(destinationSegment, out point);
                        if (code != IntersectionCode.OnA)
                        {
                            continue;
                        }

                        yield return new ExtendTrimIntersectionPointVisual(
                            ExtendTrimToolBehavior.TrimToRay,
                            entity,
                            entityToSegments.Key,
                            code,
                            point,
                            GetPointRenderDescriptions(parameters, point));
                    }
                }
            }
        }

        /// <summary>
        /// For curves, extensions come only from the first and last flattened segments. Trims come
        /// from the exact curve intersection, and trim-to-ray is checked across all segments. First
        /// and Last throw when the cached segment list is empty.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsForCurve(
            ExtendTrimIntersectionParameters parameters,
            CurveEntity entity,
            ReadOnlyCollection<Line2d> entitySegments,
            KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>> entityToSegments
            )
        {
            var firstSegment = entitySegments.First();
            var lastSegment = entitySegments.Last();

            foreach (var visual in GetSegmentIntersectionVisuals(
                parameters,
                entity,
                firstSegment,
                SegmentPosition.First,
                entityToSegments))
            {
                yield return visual;
            }

            foreach (var visual in GetSegmentIntersectionVisuals(
                parameters,
                entity,
                lastSegment,
                SegmentPosition.Last,
                entityToSegments))
            {
                yield return visual;
            }

            foreach (var visual in GetCurveIntersectionVisuals(
                parameters,
                entity,
                entityToSegments.Key))
            {
                yield return visual;
            }

            foreach (var visual in GetTrimToRayIntersectionVisuals(
                parameters,
                entity,
                entitySegments,
                entityToSegments))
            {
                yield return visual;
            }
        }

        /// <summary>
        /// Collects curve visuals either against the second selected entity or, in parallel,
        /// against every other cached entity, always using the curve's own cached segments as the
        /// source.
        /// </summary>
        private ConcurrentBag<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsForCurve(
            ExtendTrimIntersectionParameters parameters,
            CurveEntity entity,
            ContinuousEntity standaloneEntity
            )
        {
            var visuals = new ConcurrentBag<ExtendTrimIntersectionPointVisual>();
            if (standaloneEntity != null)
            {
                var entityToSegments = new KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>>(standaloneEntity, _supportedEntities[standaloneEntity]);
                foreach (var visual in BuildIntersectionVisualsForCurve(parameters, entity, _supportedEntities[entity], entityToSegments))
                {
                    visuals.Add(visual);
                }
            }
            else
            {
                Parallel.ForEach(GetSupportedEntitiesExcept(entity), p =>
                {
                    foreach (var visual in BuildIntersectionVisualsForCurve(parameters, entity, _supportedEntities[entity], p))
                    {
                        visuals.Add(visual);
                    }
                });
            }

            return visuals;
        }

        /// <summary>
        /// The full circle's bounds act as a quick filter, so an entity whose box misses the circle
        /// is never intersected in detail.
        /// </summary>
        private ConcurrentBag<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsForArc(
            ExtendTrimIntersectionParameters parameters,
            ArcEntity entity,
            ContinuousEntity standaloneEntity
            )
        {
            var circleGeometry = entity.Geometry.ToCircle();
            var circleBounds = circleGeometry.GetBounds();
            var visuals = new ConcurrentBag<ExtendTrimIntersectionPointVisual>();
            if (standaloneEntity != null)
            {
                var entityToSegments = new KeyValuePair<ContinuousEntity, ReadOnlyCollection<Line2d>>(standaloneEntity, _supportedEntities[standaloneEntity]);
                if (circleBounds.Intersects(entityToSegments.Key.GetBounds()))
                {
                    foreach (var visual in GetArcIntersectionVisuals(parameters, entity, circleGeometry, entityToSegments.Key, entityToSegments.Value))
                    {
                        visuals.Add(visual);
                    }
                }
            }
            else
            {
                Parallel.ForEach(GetSupportedEntitiesExcept(entity), p =>
                {
                    // Fast filter for all unintersectable entities
                    if (!circleBounds.Intersects(p.Key.GetBounds()))
                    {
                        return;
                    }

                    foreach (var visual in GetArcIntersectionVisuals(parameters, entity, circleGeometry, p.Key, p.Value))
                    {
                        visuals.Add(visual);
                    }
                });
            }

            return visuals;
        }

        /// <summary>
        /// Takes no second entity: a circle is always intersected with every other cached entity
        /// whose bounds overlap its own, even when two entities are selected.
        /// </summary>
        private ConcurrentBag<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsForCircle(
            ExtendTrimIntersectionParameters parameters,
            CircleEntity entity
            )
        {
            var circleBounds = entity.Geometry.GetBounds();
            var visuals = new ConcurrentBag<ExtendTrimIntersectionPointVisual>();
            Parallel.ForEach(GetSupportedEntitiesExcept(entity), p =>
            {
                // Fast filter for all unintersectable entities
                if (!circleBounds.Intersects(p.Key.GetBounds()))
                {
                    return;
                }

                foreach (var visual in GetCircleIntersectionVisuals(parameters, entity, p.Key, p.Value))
                {
                    visuals.Add(visual);
                }
            });

            return visuals;
        }

        /// <summary>
        /// Works like the circle case, using the ellipse's bounds as the quick filter.
        /// </summary>
        private ConcurrentBag<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsForEllipse(
            ExtendTrimIntersectionParameters parameters,
            EllipseEntity entity
            )
        {
            var ellipseBounds = entity.Geometry.GetBounds();
            var visuals = new ConcurrentBag<ExtendTrimIntersectionPointVisual>();
            Parallel.ForEach(GetSupportedEntitiesExcept(entity), p =>
            {
                // Fast filter for all unintersectable entities
                if (!ellipseBounds.Intersects(p.Key.GetBounds()))
                {
                    return;
                }

                foreach (var visual in GetEllipseIntersectionVisuals(parameters, entity, p.Key, p.Value))
                {
                    visuals.Add(visual);
                }
            });

            return visuals;
        }

        /// <summary>
        /// Works like the circle case, using the rectangle's bounds as the quick filter.
        /// </summary>
        private ConcurrentBag<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsForRectangle(
            ExtendTrimIntersectionParameters parameters,
            RectangleEntity entity
            )
        {
            var rectangleBounds = entity.GetBounds();
            var visuals = new ConcurrentBag<ExtendTrimIntersectionPointVisual>();
            Parallel.ForEach(GetSupportedEntitiesExcept(entity), p =>
            {
                // Fast filter for all unintersectable entities
                if (!rectangleBounds.Intersects(p.Key.GetBounds()))
                {
                    return;
                }

                foreach (var visual in GetRectangleIntersectionVisuals(parameters, entity, p.Key))
                {
                    visuals.Add(visual);
                }
            });

            return visuals;
        }

        /// <summary>
        /// Takes a snapshot of the option fields and brush indices into one parameter object, so
        /// the parallel workers read fixed values. Circles, ellipses and rectangles only support
        /// trimming, so they return null when trimming is off, and RebuildVisuals then clears
        /// everything. Any other type throws.
        /// </summary>
        private ConcurrentBag<ExtendTrimIntersectionPointVisual> BuildIntersectionVisualsFor(Entity entity, ContinuousEntity standaloneEntity = null)
        {
            var parameters = new ExtendTrimIntersectionParameters(
                _isExtendingAllowed,
                _isExtendingToRayAllowed,
                _isTrimmingAllowed,
                _isTrimmingToRayAllowed,
                _isDirectionInvertingAllowed,
                Editor.Brushes.Common[PatternBrush.DisplayLine],
                Editor.Brushes.Common[PatternBrush.GeometryPoint],
                Editor.Brushes.Common[PatternBrush.GeometryPoint],
                Editor.Brushes.Common[PatternBrush.Disabled]);

            return entity switch
            {
                LineEntity lineEntity => BuildIntersectionVisualsForLine(parameters, lineEntity, standaloneEntity),
                PolyEntity polyEntity => BuildIntersectionVisualsForPoly(parameters, polyEntity, standaloneEntity),
                BezierEntity bezierEntity => BuildIntersectionVisualsForCurve(parameters, bezierEntity, standaloneEntity),
                BezierGroupEntity bezierGroupEntity => BuildIntersectionVisualsForCurve(parameters, bezierGroupEntity, standaloneEntity),
                SplineEntity splineEntity => BuildIntersectionVisualsForCurve(parameters, splineEntity, standaloneEntity),
                ArcEntity arcEntity => BuildIntersectionVisualsForArc(parameters, arcEntity, standaloneEntity),
                CircleEntity circleEntity => _isTrimmingAllowed ? BuildIntersectionVisualsForCircle(parameters, circleEntity) : null,
                EllipseEntity ellipseEntity => _isTrimmingAllowed ? BuildIntersectionVisualsForEllipse(parameters, ellipseEntity) : null,
                RectangleEntity rectangleEntity => _isTrimmingAllowed ? BuildIntersectionVisualsForRectangle(parameters, rectangleEntity) : null,
                _ => throw new ArgumentOutOfRangeException("entity", "Unexpected entity type: " + entity.GetType().Name + ".")
            };
        }

        /// <summary>
        /// Returns true only when both entities are lines that are parallel within 1e-05; any other
        /// pair counts as not parallel.
        /// </summary>
        private bool GetIsParallelLines(Entity entity1, Entity entity2)
        {
            switch (entity1)
            {
                case LineEntity lineEntity1:
                    switch (entity2)
                    {
                        case LineEntity lineEntity2:
                            return lineEntity1.Geometry.IsParallel(lineEntity2.Geometry, 1e-05, out _);
                    }

                    break;
            }

            return false;
        }

        /// <summary>
        /// Chooses the work by selection size: none gives null, one is intersected with all other
        /// entities, and two are intersected with each other unless they are parallel lines. Three
        /// or more selected usable entities also give null.
        /// </summary>
        private ConcurrentBag<ExtendTrimIntersectionPointVisual> BuildIntersectionPointVisuals()
        {
            var entities = EntityVisuals.SelectedInteractive.Where(IsEntityTypeUsable).ToList();
            switch (entities.Count)
            {
                case 0:
                    return null;
                case 1:
                    return BuildIntersectionVisualsFor(entities[0]);
                case 2:
                    if (!GetIsParallelLines(entities[0], entities[1]))
                    {
                        return BuildIntersectionVisualsFor((ContinuousEntity)entities[0], (ContinuousEntity)entities[1]);
                    }

                    break;
            }

            return null;
        }

        /// <summary>
        /// Supplies the extra break points used in Individually mode: poly vertices, spline control
        /// points and rectangle corners. For a bezier group it yields every third control point
        /// from index 3, the joints between pieces; with 10 control points that is indices 3 and 6.
        /// Other types yield nothing.
        /// </summary>
        private static IEnumerable<Point2d> GetPointsForIndividualSegments(ContinuousEntity entity)
        {
            switch (entity)
            {
                case PolyEntity polyEntity:
                    foreach (var point in polyEntity.Points)
                    {
                        yield return point;
                    }

                    break;
                case SplineEntity splineEntity:
                    foreach (var controlPoint in splineEntity.ControlPoints)
                    {
                        yield return controlPoint;
                    }

                    break;
                case BezierGroupEntity bezierGroupEntity:
                    {
                        var controlPointCount = bezierGroupEntity.Geometry.GetControlPointCount();
                        if (((controlPointCount - 4) / 3) < 0)
                        {
                            yield break;
                        }

                        for (int i = 3; i < controlPointCount - 2; i += 3)
                        {
                            yield return bezierGroupEntity.Geometry.GetControlPoint(i);
                        }

                        break;
                    }
                case RectangleEntity rectangleEntity:
                    foreach (var point in rectangleEntity.AsPoly.Points)
                    {
                        yield return point;
                    }

                    break;
            }
        }

        /// <summary>
        /// Splits the single selected entity into pieces that can be hovered and removed one by
        /// one. With two usable entities selected it stops right after disposing the old pieces.
        /// </summary>
        private void BuildSegmentVisuals(ConcurrentBag<ExtendTrimIntersectionPointVisual> visuals)
        {
            DisposeSegmentVisuals();
            if (EntityVisuals.SelectedInteractive.Count(IsEntityTypeUsable) > 1)
            {
                return;
            }

            // Find every distinct point we can use as a segment split point (both entities for which we found one and the source entity)
            var contentEntityToVisual = visuals.Where(v => v.Behavior == ExtendTrimToolBehavior.Trim || v.Behavior == ExtendTrimToolBehavior.TrimToRay).GroupBy(v => v.SourceEntity).FirstOrDefault();
            // BetweenIntersections needs at least one trim hit. Individually can still split at
            // vertices, so it falls back to the first usable selected entity with no hit points.
            if (contentEntityToVisual == null && _segmentTrimmingMode == ExtendTrimSegmentTrimmingMode.BetweenIntersections)
            {
                return;
            }

            var visualPoints = contentEntityToVisual?.Select(v => v.Point) ?? new List<Point2d>();
            var contentEntity = contentEntityToVisual?.Key ?? (ContinuousEntity)EntityVisuals.SelectedInteractive.First(IsEntityTypeUsable);
            // Break points within 0.011 of the entity's start or end are dropped, since they would
            // give empty pieces. For example, a line from 0 to 10 with trim hits at 3 and 7 gives
            // the points {3, 7}, which split it into three pieces.
            var points = _segmentTrimmingMode == ExtendTrimSegmentTrimmingMode.BetweenIntersections ? visualPoints.Where(point => !contentEntity.Start.IsWithinCircle(point, 0.011)
                        && !contentEntity.End.IsWithinCircle(point, 0.011)).ToList()
                        : visualPoints.Concat(GetPointsForIndividualSegments(contentEntity)).Distinct().Where(point => !contentEntity.Start.IsWithinCircle(point, 0.011)
                       && !contentEntity.End.IsWithinCircle(point, 0.011)
                       ).ToList();
            if (!points.Any())
            {
                return;
            }

            var newEntities = BreakTool.BreakEntityAtPoints(contentEntity, points);
            var dataSource = GetVisualDataSource();
            var newVisuals = newEntities.Select(e => new EntityVisual(Editor, dataSource.SettingsSource.PatternEditorSettings, dataSource.ToolMap, e, EntityVisualBuildOptions.DynamicEntities, -1)).ToList();
            // A break that gives fewer than two pieces leaves nothing to cut, so no container is
            // created.
            if (newVisuals.Count < 2)
            {
                return;
            }

            _segmentedEntityContainer = new ExtendTrimSegmentedEntityContainer(contentEntity, newVisuals);
        }

        /// <summary>
        /// Restores hidden entities first, so an entity hidden for a preview or for segment display
        /// is visible again before the new visuals are computed.
        /// </summary>
        private void RebuildVisuals()
        {
            RestoreHiddenEntities(false);
            var newVisuals = BuildIntersectionPointVisuals();
            if (newVisuals == null)
            {
                ClearIntersectionPointVisuals();
                DisposeSegmentVisuals();
                return;
            }

            SwapVisualsAndBuildDetectionGrid(newVisuals);
            BuildSegmentVisuals(newVisuals);
            Canvas.Render();
        }

        /// <summary>
        /// The base handler runs first; after that, the visuals are rebuilt for the new selection
        /// and hover detection runs again against them.
        /// </summary>
        protected override void Editor_SelectedChanged(object sender, EventArgs e)
        {
            base.Editor_SelectedChanged(sender, e);

            if (_supportedEntities.Count == 0)
            {
                return; // Not started up yet
            }

            RebuildVisuals();
            DetectHovered();
        }

        /// <summary>
        /// Passed to ExtendTrimHelper.GetEntity when the result entity is generated; it is on only
        /// while Ctrl alone is held.
        /// </summary>
        private bool _isUsingFurthestDistance;

        /// <summary>
        /// Setting it rebuilds the visuals and re-runs hover detection, so an open preview is
        /// regenerated with the new distance choice.
        /// </summary>
        public bool IsUsingFurthestDistance
        {
            get { return _isUsingFurthestDistance; }
            set
            {
                Set(() => IsUsingFurthestDistance, ref _isUsingFurthestDistance, value);

                RebuildVisuals();
                DetectHovered();
            }
        }

        protected override void Editor_CurrentModifierFlagsChanged(object sender, EventArgs e)
        {
            base.Editor_CurrentModifierFlagsChanged(sender, e);

            var modifierFlags = CurrentModifierFlags;
            // Only the exact Ctrl flag turns it on, so Ctrl combined with Shift counts as off.
            if (modifierFlags == ModifierFlags.Ctrl)
            {
                IsUsingFurthestDistance = true;
            }
            else
            {
                IsUsingFurthestDistance = false;
            }
        }

        /// <summary>
        /// D1 to D4 and D7 toggle their options, while D5 and D6 set the segment mode directly.
        /// Each change goes through a property setter that rebuilds the visuals, after which hover
        /// detection runs against the new dots.
        /// </summary>
        private void ChangeOptions(ProfileData data)
        {
            var profile = (KeyProfile)data.Profile;
            switch (profile.Key)
            {
                case Key.D1:
                    IsExtendingAllowed = !IsExtendingAllowed;
                    break;
                case Key.D2:
                    IsExtendingToRayAllowed = !IsExtendingToRayAllowed;
                    break;
                case Key.D3:
                    IsTrimmingAllowed = !IsTrimmingAllowed;
                    break;
                case Key.D4:
                    IsTrimmingToRayAllowed = !IsTrimmingToRayAllowed;
                    break;
                case Key.D5:
                    SegmentTrimmingMode = ExtendTrimSegmentTrimmingMode.Individually;
                    break;
                case Key.D6:
                    SegmentTrimmingMode = ExtendTrimSegmentTrimmingMode.BetweenIntersections;
                    break;
                case Key.D7:
                    IsDirectionInvertingAllowed = !IsDirectionInvertingAllowed;
                    break;
            }

            DetectHovered();
        }

        public IEnumerable<Profile> ChangeOptionsProfiles
        {
            get
            {
                yield return new KeyProfile("ChangeOptions", Key.D1, KeyState.Down);
                yield return new KeyProfile("ChangeOptions", Key.D2, KeyState.Down);
                yield return new KeyProfile("ChangeOptions", Key.D3, KeyState.Down);
                yield return new KeyProfile("ChangeOptions", Key.D4, KeyState.Down);
                yield return new KeyProfile("ChangeOptions", Key.D5, KeyState.Down);
                yield return new KeyProfile("ChangeOptions", Key.D6, KeyState.Down);
                yield return new KeyProfile("ChangeOptions", Key.D7, KeyState.Down);
            }
        }

        /// <summary>
        /// Measures in view pixels, between the tracked cursor and the dot's canvas point mapped
        /// into the view, so the hover threshold stays constant at any zoom.
        /// </summary>
        private double GetTrackedAndVisualDistance(ExtendTrimIntersectionPointVisual visual)
        {
            var trackedPoint = InputEventManager.TrackedPoint;
            var visualPoint = Canvas.Viewer.GetViewPoint(visual.Point.ToVector2()).ToPoint();
            return (trackedPoint - visualPoint).Length;
        }

        /// <summary>
        /// Needs _hoveredIntersectionPointVisual to be non-null, since its behavior, code, point
        /// and render descriptions are copied. It yields two visuals, each using one selected
        /// entity as source and the other as destination, and generates the result entity for both.
        /// Any count other than two yields nothing.
        /// </summary>
        private IEnumerable<ExtendTrimIntersectionPointVisual> GetDualSelectionPointVisuals(IList<Entity> entities)
        {
            if (entities.Count != 2)
            {
                yield break;
            }

            var firstVisual = new ExtendTrimIntersectionPointVisual(_hoveredIntersectionPointVisual.Behavior, (ContinuousEntity)entities[0], (ContinuousEntity)entities[1], _hoveredIntersectionPointVisual.Code, _hoveredIntersectionPointVisual.Point, _hoveredIntersectionPointVisual.RenderDescriptions, _hoveredIntersectionPointVisual.IsInteractive);
            firstVisual.GeneratedEntity = ExtendTrimHelper.GetEntity(firstVisual, _isUsingFurthestDistance);
            yield return firstVisual;

            var secondVisual = new ExtendTrimIntersectionPointVisual(_hoveredIntersectionPointVisual.Behavior, (ContinuousEntity)entities[1], (ContinuousEntity)entities[0], _hoveredIntersectionPointVisual.Code, _hoveredIntersectionPointVisual.Point, _hoveredIntersectionPointVisual.RenderDescriptions, _hoveredIntersectionPointVisual.IsInteractive);
            secondVisual.GeneratedEntity = ExtendTrimHelper.GetEntity(secondVisual, _isUsingFurthestDistance);
            yield return secondVisual;
        }

        /// <summary>
        /// Generates the result entity for the hovered dot, hides the dot and the entities it
        /// replaces, and asks the canvas to draw the result as a preview. The generated entity is
        /// stored on the visual, so a click can reuse it.
        /// </summary>
        private void GeneratePreview()
        {
            if (_hoveredIntersectionPointVisual == null || !EntityVisuals.SelectedInteractive.Any())
            {
                return;
            }

            var selectedEntities = EntityVisuals.SelectedInteractive.Where(IsEntityTypeUsable).ToList();
            // With two entities, both generated entities must exist before the preview is
            // requested; otherwise it returns, with the dot and sources already hidden.
            if (selectedEntities.Count == 2)
            {
                var visuals = GetDualSelectionPointVisuals(selectedEntities).ToList();
                if (visuals.Count != 2)
                {
                    return; // Something went wrong generating them
                }

                // Need to add both visuals here
                _specialIntersectionPointVisuals.Clear();
                _specialIntersectionPointVisuals.AddRange(visuals);

                _hoveredIntersectionPointVisual.IsVisible = false;
                if (EntityVisuals.ContainsKey(visuals[0].SourceEntity))
                {
                    ChangeEntityVisibility(EntityVisuals[visuals[0].SourceEntity], false);
                }

                if (EntityVisuals.ContainsKey(visuals[0].SourceEntity))
                {
                    ChangeEntityVisibility(EntityVisuals[visuals[1].SourceEntity], false);
                }

                var entities = visuals.Select(v => v.GeneratedEntity).Where(e => e != null).ToList();
                if (entities.Count != 2)
                {
                    return; // Something went wrong generating them
                }

                Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), entities, PreviewBuildOptions));
            }
            else
            {
                var entity = ExtendTrimHelper.GetEntity(_hoveredIntersectionPointVisual, _isUsingFurthestDistance);
                // Results shorter than 0.0195 in arc length get no preview, and the dot and source
                // stay visible.
                if (entity == null || (entity as ContinuousEntity)?.GetArcLength() < 0.0195)
                {
                    return;
                }

                _hoveredIntersectionPointVisual.GeneratedEntity = entity;

                _hoveredIntersectionPointVisual.IsVisible = false;
                if (EntityVisuals.ContainsKey(_hoveredIntersectionPointVisual.SourceEntity))
                {
                    ChangeEntityVisibility(EntityVisuals[_hoveredIntersectionPointVisual.SourceEntity], false);
                }

                Canvas.RequestChanges(new RebuildVisualPreviewParameter(GetVisualDataSource(), _hoveredIntersectionPointVisual.GeneratedEntity, PreviewBuildOptions));
            }
        }

        /// <summary>
        /// Returns the hovered segment to its normal stroke and highlight, and forgets it.
        /// </summary>
        private void RestoreHoveredSegmentVisual()
        {
            if (_hoveredSegmentVisual == null)
            {
                return;
            }

            _hoveredSegmentVisual.ChangeStrokeProperties(false, null);
            _hoveredSegmentVisual.HighlightGeometry(Editor.EditingSource.SettingsSource.PatternEditorSettings, true);
            _hoveredSegmentVisual = null;
        }

        /// <summary>
        /// Only ExtendToRay and TrimToRay dots highlight their destination, together with its
        /// interactive points, because the destination is what gets prolonged into a ray.
        /// </summary>
        private void HighlightDestinationForRayIntersection(bool isHighlighted)
        {
            if (_hoveredIntersectionPointVisual == null || !EntityVisuals.ContainsKey(_hoveredIntersectionPointVisual.DestinationEntity))
            {
                return;
            }

            if (_hoveredIntersectionPointVisual.Behavior != ExtendTrimToolBehavior.ExtendToRay && _hoveredIntersectionPointVisual.Behavior != ExtendTrimToolBehavior.TrimToRay)
            {
                return;
            }

            var entityVisual = EntityVisuals[_hoveredIntersectionPointVisual.DestinationEntity];
            entityVisual.ShowInteractivePoints(isHighlighted);
            entityVisual.HighlightGeometry(EditingSource.SettingsSource.PatternEditorSettings, isHighlighted);
        }

        /// <summary>
        /// Undoes everything a hover did: the ray highlight (only with one selected entity), the
        /// hidden dot, the cached generated entity and the hidden entities. It also destroys the
        /// canvas preview.
        /// </summary>
        private void RestoreHoveredIntersectionPointVisual()
        {
            if (_hoveredIntersectionPointVisual == null)
            {
                return;
            }

            // With two selected entities the destination is itself a selected entity, so its
            // highlight is left alone.
            if (EntityVisuals.SelectedInteractive.Count(IsEntityTypeUsable) == 1)
            {
                HighlightDestinationForRayIntersection(false);
            }

            _hoveredIntersectionPointVisual.IsVisible = true;
            _hoveredIntersectionPointVisual.GeneratedEntity = null;
            _hoveredIntersectionPointVisual = null;

            RestoreHiddenEntities(false);
            Canvas.RequestChanges(new DestroyVisualPreviewParameter());
        }

        /// <summary>
        /// Shows the original entity again only if its id is in HiddenEntities and its visual can
        /// still be found.
        /// </summary>
        private void ShowOriginalEntityInSegmentedContainer()
        {
            if (_segmentedEntityContainer == null)
            {
                return;
            }

            var isInProject = HiddenEntities.Any(id => id == _segmentedEntityContainer.Entity.PersistentId);
            if (isInProject)
            {
                var entityVisual = GetEntityVisual(_segmentedEntityContainer.Entity);
                if (entityVisual == null)
                {
                    return;
                }

                ChangeEntityVisibility(entityVisual, true, true);
            }
        }

        /// <summary>
        /// Hides the original entity so only its pieces are drawn; it does nothing if the entity is
        /// already hidden.
        /// </summary>
        private void HideOriginalEntityInSegmentedContainer()
        {
            if (_segmentedEntityContainer == null)
            {
                return;
            }

            // Check if the entity is already hidden
            var isAlreadyHidden = HiddenEntities.Any(id => id == _segmentedEntityContainer.Entity.PersistentId);
            if (isAlreadyHidden)
            {
                return;
            }

            var entityVisual = GetEntityVisual(_segmentedEntityContainer.Entity);
            if (entityVisual == null)
            {
                return;
            }

            ChangeEntityVisibility(entityVisual, false, true);
        }

        /// <summary>
        /// Adds the piece render descriptions once; IsInCanvas stops a second add while they are
        /// still shown.
        /// </summary>
        private void AddSegmentsToCanvas()
        {
            if (_segmentedEntityContainer == null)
            {
                return;
            }

            if (!_segmentedEntityContainer.IsInCanvas)
            {
                Canvas.AddRenderDescriptions(_segmentedEntityContainer.RenderDescriptions);
                _segmentedEntityContainer.IsInCanvas = true;
            }
        }

        /// <summary>
        /// Always shows the original entity again first, then removes the pieces from the canvas if
        /// they were added; isDisposing is passed to the canvas as it stands.
        /// </summary>
        private void RemoveSegmentsFromCanvas(bool isDisposing = false)
        {
            ShowOriginalEntityInSegmentedContainer();
            if (_segmentedEntityContainer == null)
            {
                return;
            }

            if (_segmentedEntityContainer.IsInCanvas)
            {
                Canvas.RemoveRenderDescriptions(_segmentedEntityContainer.RenderDescriptions, isDisposing);
                _segmentedEntityContainer.IsInCanvas = false;
            }
        }

        /// <summary>
        /// Pieces that were never added are still passed to the canvas with disposal set to true.
        /// Clearing both the container and the hovered piece keeps them in step, which
        /// RemoveEntitySegment relies on.
        /// </summary>
        private void DisposeSegmentVisuals()
        {
            if (_segmentedEntityContainer == null)
            {
                return;
            }

            if (_segmentedEntityContainer.IsInCanvas)
            {
                RemoveSegmentsFromCanvas(true);
            }
            else
            {
                Canvas.RemoveRenderDescriptions(_segmentedEntityContainer.RenderDescriptions, true);
            }

            _segmentedEntityContainer = null;
            _hoveredSegmentVisual = null;
        }

        /// <summary>
        /// Text shown next to the cursor for the hovered dot's behavior; an unknown value throws.
        /// </summary>
        private static string GetBehaviorString(ExtendTrimToolBehavior behavior)
        {
            switch (behavior)
            {
                case ExtendTrimToolBehavior.Extend:
                    return CoreResources.Extend;
                case ExtendTrimToolBehavior.ExtendToRay:
                    return CoreResources.ExtendToRay;
                case ExtendTrimToolBehavior.Trim:
                    return CoreResources.Trim;
                case ExtendTrimToolBehavior.TrimToRay:
                    return CoreResources.TrimToRay;
                default:
                    throw new ArgumentOutOfRangeException("behavior", behavior, null);
            }
        }

        /// <summary>
        /// Returns true when a dot is hovered, so DetectHovered skips segment detection.
        /// </summary>
        private bool DetectIntersectionPointHovered()
        {
            if (!_intersectionPointVisuals.Any() || _spatialGrid == null)
            {
                CursorInformationText = string.Empty;
                IsCursorInformationVisible = false;
                return false; // Nothing found or detected
            }

            // The grid returns the dots whose destination bounds cover the cursor; the nearest one
            // in view pixels is chosen.
            var detectedPoint = _spatialGrid.GetCell(InputEventManager.TrackedCanvasPoint.ToPoint2d());
            if (detectedPoint == null || !detectedPoint.Any())
            {
                CursorInformationText = string.Empty;
                IsCursorInformationVisible = false;
                RestoreHoveredIntersectionPointVisual();
                return false; // Failed detection
            }

            var distances = detectedPoint.Select(v => new
            {
                Distance = GetTrackedAndVisualDistance(v),
                Visual = v
            }).OrderBy(a => a.Distance).ToList();

            // The nearest dot must lie within the radius plus padding. At 1 pixel per DIP that is
            // 6.5 pixels, so a dot 7 pixels away clears the hover.
            if (distances[0].Distance > IntersectionPointSize + IntersectionPointHoverPadding)
            {
                CursorInformationText = string.Empty;
                IsCursorInformationVisible = false;
                RestoreHoveredIntersectionPointVisual();
                return false; // Failed detection
            }

            // Hovering the same dot again returns early, so the preview is not rebuilt on every
            // mouse move.
            if (_hoveredIntersectionPointVisual != null && distances[0].Visual.References(_hoveredIntersectionPointVisual))
            {
                return true; // Same as what we previously detected
            }

            CursorInformationText = GetBehaviorString(distances[0].Visual.Behavior);
            IsCursorInformationVisible = true;

            // Rendering stays off from here until the end, so restoring the old state and building
            // the new preview appear as one change.
            Canvas.ShutoffRendering(true); // Disable rendering while we're changing geometry

            RestoreHoveredIntersectionPointVisual();
            RestoreHoveredSegmentVisual();
            RemoveSegmentsFromCanvas();

            SelectionAssistant.CursorOnDetection = Cursors.Hand;

            _hoveredIntersectionPointVisual = distances[0].Visual;
            HighlightDestinationForRayIntersection(true);
            if (_isShowingPreview)
            {
                GeneratePreview();
            }

            Canvas.ShutoffRendering(false);
            return true;
        }

        /// <summary>
        /// Builds a new custom dashed style for each call: dashes of 3 and gaps of 2, in multiples
        /// of the stroke width as Direct2D measures custom dashes.
        /// </summary>
        private StrokeStyle GetStrokeStyleForSegment()
        {
            var strokeStyleProperties = new StrokeStyleProperties
            {
                DashStyle = DashStyle.Custom
            };

            var dashes = new[] { 3f, 2f };
            return new StrokeStyle(ResourceManager.Direct2DFactory, strokeStyleProperties, dashes);
        }

        /// <summary>
        /// Finds the piece of the segmented entity nearest the cursor and marks it for removal with
        /// a dashed stroke and a cut cursor. It returns false when there are no pieces, when two
        /// entities are selected, or when the cursor is out of range.
        /// </summary>
        private bool DetectSegmentHovered()
        {
            if (_segmentedEntityContainer == null)
            {
                return false;
            }

            if (EntityVisuals.SelectedInteractive.Count(IsEntityTypeUsable) > 1)
            {
                return false; // Segmenting when dual selecting is disallowed
            }

            // Arrow cursor is used when in an exact spot so you can see the result of your selection.
            // In order to detect that spot, and get otherwise pixel perfect selection, we need zoom and threshold information.
            // If none of these are used, the result would be unpredictable. Pixels can be anywhere within the canvas.
            // When you zoom out an inaccuracy of a couple pixels when clicking for example would snap to the moved back geometry

            // Get all entities within the selection range
            var convertedPixelSize = SelectionAssistant.EntityDetectionRange / Canvas.Viewer.ScaleFactor;
            if (!_segmentedEntityContainer.Entity.GetBounds().Inflate(new Point2d(convertedPixelSize, convertedPixelSize)).Contains(InputEventManager.TrackedCanvasPoint.ToPoint2d()))
            {
                return false;
            }

            var entities = _segmentedEntityContainer.Visuals.Select(v => v.Entity);
            var closestEntity = SelectionAssistant.GetClosestEntitiesToPoint(entities, InputEventManager.TrackedCanvasPoint.ToPoint2d()).First();
            // The closest distance is turned back into pixels and compared with the same range.
            if (closestEntity.Value * Canvas.Viewer.ScaleFactor > SelectionAssistant.EntityDetectionRange)
            {
                return false;
            }

            var visual = _segmentedEntityContainer.Visuals.First(v => v.Entity.PersistentId == closestEntity.Key.PersistentId);
            // Removing this piece is refused if any other piece is shorter than 0.0195, the same
            // minimum length used when committing.
            if (_segmentedEntityContainer.Visuals.Where(v => v.Entity.PersistentId != closestEntity.Key.PersistentId).Any(v => v.Entity is ContinuousEntity entity && entity.GetArcLength() < 0.0195))
            {
                return false; // No segmenting possible, one of the entities will be closed
            }

            if (_hoveredSegmentVisual != null && visual.References(_hoveredSegmentVisual))
            {
                return true; // Same as what we previously detected
            }

            Canvas.ShutoffRendering(true); // Disable rendering while we're changing geometry

            // The original is hidden and the pieces are shown only while a piece is hovered;
            // RemoveSegmentsFromCanvas reverses this.
            HideOriginalEntityInSegmentedContainer();
            AddSegmentsToCanvas();
            SelectionAssistant.CursorOnDetection = GetCursor("CursorCut");
            SetCursor("CursorCut");
            RestoreHoveredSegmentVisual();

            _hoveredSegmentVisual = visual;
            _hoveredSegmentVisual.ChangeStrokeProperties(true, GetStrokeStyleForSegment());
            _hoveredSegmentVisual.HighlightGeometry(Editor.EditingSource.SettingsSource.PatternEditorSettings, false);

            Canvas.ShutoffRendering(false);
            return true;
        }

        /// <summary>
        /// Dots take priority over segments. When neither is hovered, the cursor returns to an
        /// arrow and any previous hover state is undone with rendering switched off.
        /// </summary>
        private void DetectHovered(ProfileData data = null)
        {
            if (DetectIntersectionPointHovered())
            {
                return; // We detected a point, stop detecting
            }

            if (DetectSegmentHovered())
            {
                return; // We detected a segment, stop detecting
            }

            SelectionAssistant.CursorOnDetection = Cursors.Arrow;
            if (_hoveredIntersectionPointVisual == null && _hoveredSegmentVisual == null)
            {
                return; // Nothing to clean up
            }

            Canvas.ShutoffRendering(true); // Disable rendering while we're changing geometry

            RemoveSegmentsFromCanvas();
            RestoreHoveredSegmentVisual();
            RestoreHoveredIntersectionPointVisual();

            Canvas.ShutoffRendering(false);
        }

        /// <summary>
        /// Hover detection runs on mouse moves with no button pressed, with or without one Ctrl
        /// key; Ctrl also switches IsUsingFurthestDistance.
        /// </summary>
        public IEnumerable<Profile> DetectHoveredProfiles
        {
            get
            {
                yield return new MouseProfile("DetectHovered", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
                yield return new ModifierMouseProfile("DetectHovered", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// A press only records the ButtonPressed state; the change is applied when the button is
        /// released, in DetectClicked. It is ignored while the tool is busy.
        /// </summary>
        private void DetectPressed(ProfileData data)
        {
            if (IsBusy)
            {
                return;
            }

            CurrentState = new ButtonPressed(true);
        }

        public IEnumerable<Profile> DetectPressedProfiles
        {
            get
            {
                yield return new MouseProfile("DetectPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
                yield return new ModifierMouseProfile("DetectPressed", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// Casts to ContinuousEntity, so it throws for any other entity; 0.0195 is the same minimum
        /// length used for previews and segments.
        /// </summary>
        private static bool IsMeetingMinimumLengthRequirement(Entity entity)
        {
            return ((ContinuousEntity)entity).GetArcLength() >= 0.0195;
        }

        /// <summary>
        /// Reuses the preview pair when it holds two visuals; otherwise it builds them, which
        /// requires a hovered dot. If any generated entity is missing nothing changes. Results
        /// shorter than the minimum are left out of the after list, so such an entity is removed
        /// rather than replaced.
        /// </summary>
        private void ExtendOrTrimDualSelection(List<Entity> entities)
        {
            var before = entities.AsReadOnly();
            var entityVisuals = _specialIntersectionPointVisuals.Count == 2 ? _specialIntersectionPointVisuals : GetDualSelectionPointVisuals(entities);
            var generatedEntities = entityVisuals.Select(v => v.GeneratedEntity).ToList();
            if (generatedEntities.Any(e => e == null))
            {
                return; // Something went wrong generating them
            }

            var after = generatedEntities.Where(IsMeetingMinimumLengthRequirement).ToList().AsReadOnly();
            var report = new ExtendTrimToolReport(entities, after);

            ReplaceEntities(before, after, report, false, true);
            _specialIntersectionPointVisuals.Clear();
        }

        /// <summary>
        /// Returns false when nothing is hovered or the result is too short, so DetectClicked goes
        /// on to try segment removal. The generated entity from the preview is reused when it
        /// exists.
        /// </summary>
        private bool ExtendOrTrimToIntersection()
        {
            if (_hoveredIntersectionPointVisual == null)
            {
                return false; // Nothing to extend nor trim
            }

            var entities = EntityVisuals.SelectedInteractive.Where(IsEntityTypeUsable).ToList();
            if (entities.Count == 2)
            {
                ExtendOrTrimDualSelection(entities);
                return true;
            }

            var entity = _hoveredIntersectionPointVisual.GeneratedEntity ?? ExtendTrimHelper.GetEntity(_hoveredIntersectionPointVisual, _isUsingFurthestDistance);
            if (!(entity is ContinuousEntity continuousEntity) || continuousEntity.GetArcLength() < 0.0195)
            {
                return false; // Avoid executing on geometry that will close
            }

            var before = _hoveredIntersectionPointVisual.SourceEntity;
            if (entity == null || (entity as ContinuousEntity)?.GetArcLength() < 0.0195)
            {
                return false; // Something went wrong generating it or the result violates the minimum limit of geometry
            }
            var report = new ExtendTrimToolReport(new[] { before }, new[] { entity });
            ReplaceEntity(before, entity, report, true);
            return true;
        }

        /// <summary>
        /// Breaks the original entity at the hovered piece's ends and keeps every piece except the
        /// hovered one. For example, a line from 0 to 10 with the hovered piece 3 to 7 breaks into
        /// 0–3, 3–7 and 7–10, and only 3–7 is dropped. Ends that match the original's ends within
        /// 0.011 are not used as break points.
        /// </summary>
        private bool RemoveEntitySegment()
        {
            if (_hoveredSegmentVisual == null)
            {
                return false;
            }

            var segmentEntity = (ContinuousEntity)_hoveredSegmentVisual.Entity;
            // _segmentedEntityContainer is non-null here, because the hovered piece is only set
            // while the container exists and both are cleared together.
            var entities = new List<Entity> { _segmentedEntityContainer.Entity }.AsReadOnly();

            var points = new List<Point2d>();
            if (!segmentEntity.Start.IsWithinCircle(_segmentedEntityContainer.Entity.Start, 0.011))
            {
                points.Add(segmentEntity.Start);
            }

            if (!segmentEntity.End.IsWithinCircle(_segmentedEntityContainer.Entity.End, 0.011))
            {
                points.Add(segmentEntity.End);
            }

            var newSegments = BreakTool.BreakEntityAtPoints(_segmentedEntityContainer.Entity, points)
                .Where(e => e is ContinuousEntity continuousEntity &&
                            !continuousEntity.Start.IsWithinCircle(segmentEntity.Start, 0.011) &&
                            !continuousEntity.End.IsWithinCircle(segmentEntity.End, 0.011))
                .Where(IsMeetingMinimumLengthRequirement).ToList().AsReadOnly();

            var report = new ExtendTrimToolReport(entities, newSegments);
            ReplaceEntities(entities, newSegments, report, false, true);
            return true;
        }

        /// <summary>
        /// Acts only on a release that follows a press recorded by DetectPressed; Idle then resets
        /// the state before the change is attempted.
        /// </summary>
        private void DetectClicked(ProfileData data)
        {
            if (CurrentState is not ButtonPressed)
            {
                return;
            }


            Idle();
            // Extend or trim check, then segment remove check
            if (ExtendOrTrimToIntersection() || RemoveEntitySegment())
            {
                CursorInformationText = string.Empty;
                IsCursorInformationVisible = false;
                return;
            }

            // Nothing was applied, so the cursor, the info text and the hovered dot are reset.
            SelectionAssistant.CursorOnDetection = Cursors.Arrow;
            CursorInformationText = string.Empty;
            IsCursorInformationVisible = false;
            RestoreHoveredIntersectionPointVisual();
        }

        public IEnumerable<Profile> DetectClickedProfiles
        {
            get
            {
                yield return new MouseProfile("DetectClicked", MouseEvent.MouseUp, MouseButton.Left);
                yield return new ModifierMouseProfile("DetectClicked", MouseEvent.MouseUp, MouseButton.Left, new[] { Key.LeftCtrl, Key.RightCtrl }, ModifierKeyState.One);
            }
        }


        /// <summary>
        /// After an edit, the entities have been replaced, so unless the tool closes on its own,
        /// the pieces, dots and cache are thrown away and rebuilt from the new pattern. Dimming is
        /// applied again to the new entity visuals.
        /// </summary>
        protected override void Editor_ChangesCompleted(object sender, ChangesCompletedEventArgs e)
        {
            base.Editor_ChangesCompleted(sender, e);

            if (IsAutomaticallyClosing)
            {
                return;
            }

            SelectionAssistant.CursorOnDetection = Cursors.Arrow;
            DisposeSegmentVisuals();
            DimUnusableGeometryPoints(true);
            RestoreHoveredIntersectionPointVisual();
            BuildSupportedEntityDictionary();
            RebuildVisuals();
        }

        /// <summary>
        /// Uses the same digit mapping as ChangeOptions, changing options through the properties so
        /// each change rebuilds the visuals.
        /// </summary>
        protected override void KeyDown(KeyEventArgs e)
        {
            base.KeyDown(e);
            switch (e.Key)
            {
                case Key.D1:
                    IsExtendingAllowed = !IsExtendingAllowed;
                    break;
                case Key.D2:
                    IsExtendingToRayAllowed = !IsExtendingToRayAllowed;
                    break;
                case Key.D3:
                    IsTrimmingAllowed = !IsTrimmingAllowed;
                    break;
                case Key.D4:
                    IsTrimmingToRayAllowed = !IsTrimmingToRayAllowed;
                    break;
                case Key.D5:
                    SegmentTrimmingMode = ExtendTrimSegmentTrimmingMode.Individually;
                    break;
                case Key.D6:
                    SegmentTrimmingMode = ExtendTrimSegmentTrimmingMode.BetweenIntersections;
                    break;
                case Key.D7:
                    IsDirectionInvertingAllowed = !IsDirectionInvertingAllowed;
                    break;
            }
        }

        /// <summary>
        /// Created on first access of EnableNormalUserModeCommand and reused after that.
        /// </summary>
        private RelayCommand _enableNormalUserModeCommand;

        /// <summary>
        /// Switches the editor to the ExtendTrimLegacy tool type; the editor swaps the tool.
        /// </summary>
        private void EnableNormalUserMode()
        {
            Editor.EditingSource.EditingToolType = typeof(ExtendTrimLegacy.ExtendTrimTool);
        }

        public RelayCommand EnableNormalUserModeCommand => _enableNormalUserModeCommand ?? (_enableNormalUserModeCommand = new RelayCommand(EnableNormalUserMode, false));

        protected override void Accept(ProfileData data = null)
        {
            // This tool is a bit more funky compared to the others, we won't allow entering your changes through the acceptbutton
        }

        /// <summary>
        /// Changes are applied only by clicking a dot or a piece, so the accept command stays
        /// disabled.
        /// </summary>
        protected override bool CanAccept()
        {
            return false;
        }

        /// <summary>
        /// Help text pairs shown for the left mouse button, Tab and Esc.
        /// </summary>
        protected override IEnumerable<object> GetHelpTextItems()
        {
            yield return new HelpTextItem("LMB", Resources.ExtendToolHelpTextForLmb);
            yield return new HelpTextItem("Tab", Resources.FocusPropertiesHelpText);
            yield return new HelpTextItem("Esc", Resources.ActivateSelectorHelpText);
        }

        /// <summary>
        /// Tells GetSegmentIntersectionVisuals which part of the source a segment is: First maps to
        /// the Start side, Last to the End side, and Other to no side.
        /// </summary>
        private enum SegmentPosition
        {
            Other = 0,
            First = 1,
            Last = 2,
        }
    }
}
