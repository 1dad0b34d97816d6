using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Pattern.Features;
using Quaneren.Presentation.Pattern.Snapping;
using Quaneren.Presentation.Pattern.States;
using Quaneren.Presentation.Pattern.Visuals;
using SharpDX;
using Point = System.Windows.Point;

namespace Quaneren.Presentation.Pattern
{
    /// <summary>
    /// Provides a wrapper for snapping logic besides the <see cref="SelectionAssistant"/>, provides the <see cref="Cursor"/> and <see cref="Editor"/> interfaces.
    /// </summary>
    public class SnapController : InterfaceWrapper
    {
        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> stringt to represent snapping not found against any <see cref="EntityVisual"/> <see cref="InteractivePoints"/>.
        /// </summary>
        public static readonly string SnapSearchCursor = "SnapSearch";

        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> string representing snapping on any <see cref="EntityVisual"/> <see cref="InteractivePoints"/>.
        /// </summary>
        public static readonly string SnapFoundCursor = "SnapFound";

        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> string representing snapping on any <see cref="EntityVisual"/> <see cref="InteractivePoints"/> that is <see cref="GeometryPointType.Start"/> <see cref="GeometryPointType"/>.
        /// </summary>
        public static readonly string SnapStartCursor = "SnapStart";

        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> string representing snapping on any <see cref="EntityVisual"/> <see cref="InteractivePoints"/> that is <see cref="GeometryPointType.End"/> <see cref="GeometryPointType"/>.
        /// </summary>
        public static readonly string SnapEndCursor = "SnapEnd";

        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> string representing snapping on any <see cref="EntityVisual"/> <see cref="InteractivePoints"/> that is <see cref="GeometryPointType.Center"/> <see cref="GeometryPointType"/>.
        /// </summary>
        public static readonly string SnapCenterCursor = "SnapCenter";

        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> string representing snapping on any <see cref="EntityVisual"/> <see cref="InteractivePoints"/> that is <see cref="GeometryPointType.Midpoint"/> <see cref="GeometryPointType"/>.
        /// </summary>
        public static readonly string SnapMidCursor = "SnapMid";

        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> string representing snapping on any <see cref="EntityVisual"/> <see cref="InteractivePoints"/> that is <see cref="SnapPointProperty.Perpendicular"/> <see cref="SnapPointProperty"/>.
        /// </summary>
        public static readonly string SnapPerpendicularCursor = "SnapPerpendicular";

        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> string representing snapping on any <see cref="EntityVisual"/> <see cref="InteractivePoints"/> that is <see cref="SnapPointProperty.Tangent"/> <see cref="SnapPointProperty"/>.
        /// </summary>
        public static readonly string SnapTangentCursor = "SnapTangent";

        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> string repsenting snapping on any <see cref="EntityVisual"/> <see cref="InteractivePoints"/> that is <see cref="SnapPointProperty.Intersection"/> <see cref="SnapPointProperty"/>.
        /// </summary>
        public static readonly string SnapIntersectionCursor = "SnapIntersection";

        /// <summary>
        /// Defines a name for a <see cref="Cursor"/> string representing snapping on any <see cref="EntityVisual"/> <see cref="InteractivePoints"/> that is <see cref="SnapPointProperty.Guide"/> <see cref="SnapPointProperty"/>.
        /// </summary>
        public static readonly string SnapGuideCursor = "SnapGuide";

        /// <summary>
        /// Defines the max amount for a given instantiation of this class that will create <see cref="SnapPoint"/> instances.
        /// </summary>
        private const int MaximumSnapPoints = 1000;

        /// <summary>
        /// Defines the default threshold amount for entities a given instantiation of this class will use before it starts using a lookup for intersection testing.
        /// </summary>
        private const int MaximumEntityCountIntersectionThreshold = 100;

        /// <summary>
        /// Defines the tolerance used to compare snap point positions.
        /// </summary>
        private const double PointTolerance = 0.011;

        /// <summary>
        /// Defines the tolerance used for geometric tests.
        /// </summary>
        private const double GeometryTolerance = 0.001;

        /// <summary>
        /// Gets a collection of <see cref="RenderDescription"/> instances representing drawing node where the <see cref="Cursor"/> is at.
        /// </summary>
        private IEnumerable<RenderDescription> AllCursorPointRenderDescriptions
        {
            get
            {
                yield return _cursorPoint1RenderDescription;
                yield return _cursorPoint2RenderDescription;
                yield return _cursorPoint3RenderDescription;
                yield return _cursorPoint4RenderDescription;
            }
        }

        /// <summary>
        /// Defines a store for <see cref="RenderDescription"/> mappings when mapping to <see cref="IInteractivePoint"/> and <see cref="ShapeElement"/> instances.
        /// </summary>
        private readonly Dictionary<Type, RenderDescription[]> _cursorPointMappings = new Dictionary<Type, RenderDescription[]>();

        /// <summary>
        /// Defines a store for the <see cref="IsCursorPointPreviewVisible"/>.
        /// </summary>
        private bool _isCursorPointPreviewVisible = true;

        /// <summary>
        /// Defines a store for the <see cref="RenderDescription"/> instance that represents the mid point node that temporarily appears where the <see cref="Cursor"/> is.
        /// </summary>
        private RenderDescription _cursorPoint1RenderDescription;

        /// <summary>
        /// Defines a store for the <see cref="RenderDescription"/> instance that represents the rectangle node that temporarily appears where the <see cref="Cursor"/> is.
        /// </summary>
        private RenderDescription _cursorPoint2RenderDescription;

        /// <summary>
        /// Defines a store for the <see cref="RenderDescription"/> instance that represents the mid center node that temporarily appears where the <see cref="Cursor"/> is.
        /// </summary>
        private RenderDescription _cursorPoint3RenderDescription;

        /// <summary>
        /// Defines a store for the <see cref="RenderDescription"/> instance that represents the selection node that temporarily appears where the <see cref="Cursor"/> is.
        /// </summary>
        private RenderDescription _cursorPoint4RenderDescription;

        /// <summary>
        /// Initializes a new instace of the <see cref="SnapController"/> type with an <see cref="IEditor"/> instance.
        /// </summary>
        /// <param name="editor">An instance of the <see cref="IEditor"/> interface.</param>
        public SnapController(IEditor editor)
            : base(editor)
        {
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            Disable(true);
        }

        /// <summary>
        /// Gets an instance of the <see cref="SnapControllerMode"/> class that represents the current mode of the <see cref="SnapController"/> instance.
        /// </summary>
        public SnapControllerMode Mode { get; private set; }

        /// <summary>
        /// Gets the <see cref="IInteractivePoint"/> instances that can be snapped to in the current snapping session.
        /// </summary>
        public ReadOnlyCollection<IInteractivePoint> InteractivePoints { get; private set; }

        /// <summary>
        /// The <see cref="EntityVisual"/> instances that this <see cref="SnapController"/>'s <see cref="InteractivePoints"/> belongs to.
        /// </summary>
        public ReadOnlyCollection<EntityVisual> InteractiveVisuals { get; private set; }

        /// <summary>
        /// Gets the <see cref="IInteractivePoint"/> instances that will used to snap from (i.e. move a point to the <see cref="TargetCanvasPosition"/>).
        /// </summary>
        public ReadOnlyCollection<IInteractivePoint> ActiveInteractivePoints { get; private set; }

        /// <summary>
        /// Gets a value indicating the <see cref="Point"/> on the View in screen space when the <see cref="Enable"/> was called.
        /// </summary>
        public Point? StartViewPosition { get; private set; }

        /// <summary>
        /// Gets the target position on the current <see cref="SnapController"/>.
        /// </summary>
        public Point2d TargetCanvasPosition { get; private set; }

        /// <summary>
        /// Gets the <see cref="IInteractivePoint"/> instance that the <see cref="TargetCanvasPosition"/> will be set to if this <see cref="SnapController"/> instance gets asked to <see cref="Reset"/>.
        /// </summary>
        public IInteractivePoint TargetInteractivePoint { get; private set; }

        /// <summary>
        /// Occurs when a mode is enabled, indicating whether the interactive points had to be limited.
        /// </summary>
        public event EventHandler<SnapControllerLimitsChangedEventArgs> LimitsChanged;

        /// <summary>
        /// Adds anything to the filter currently used by the mode.
        /// </summary>
        /// <param name="mode">The mode to apply to this <see cref="SnapController"/>.</param>
        private void SetupForCustomInteractivePointMode(CustomInteractivePointsMode mode)
        {
            // Mode is set first so that Snap below is not short-circuited by a null Mode.
            Mode = mode;
            // A custom mode always snaps from the closest interactive point, whatever the mode
            // holds. That point may be null, which leaves a single null entry in the list. Snap
            // then filters the list with OfType.
            ActiveInteractivePoints = new[] { SelectionAssistant.ClosestInteractivePoint }.ToList().AsReadOnly();
            InteractivePoints = mode.InteractivePoints;

            InteractiveVisuals = InteractivePoints.Select(p => p.ParentVisual).OfType<EntityVisual>().Distinct().ToList().AsReadOnly();

            Canvas.BeginBitmapRendering();
            Snap(InputEventManager.TrackedPoint);
        }

        /// <summary>
        /// Creates a snap point.
        /// </summary>
        /// <param name="editor">The current editor instance.</param>
        /// <param name="point">The <see cref="Point"/> to build the <see cref="SnapPoint"/> from.</param>
        /// <param name="property">The <see cref="SnapPoint.Property"/> to assign to newly created <see cref="SnapPoint"/> instances.</param>
        /// <returns>An instance of <see cref="SnapPoint"/> that represents the data the API needs to add as a snap point to the users <see cref="Editor"/> instance.</returns>
        private static SnapPoint BuildSnapPoint(IEditor editor, Point2d point, Enum property = null)
        {
            var snapPoint = (int)editor.Brushes.Common[PatternBrush.SnapPoint];
            var snapRenderDescription = SnapPointBuilder.BuildSnapPoint(editor, point.ToVector2(), snapPoint);

            return new SnapPoint(null, point, Cursors.Cross, snapRenderDescription, property: property);
        }

        /// <summary>
        /// Checks that a <see cref="IntersectionPair"/> is using the <see cref="Quaneren.Core.Entities.Entity.PersistentId"/> for the <see cref="Quaneren.Core.Entities.Entity"/>
        /// as the <see cref="IntersectionPair.Entity1"/> or <see cref="IntersectionPair.Entity2"/> depending on the parameter passed.
        /// </summary>
        /// <param name="pair">The <see cref="IntersectionPair"/> to test.</param>
        /// <param name="entity1">The first <see cref="Quaneren.Core.Entities.Entity"/> to test.</param>
        /// <param name="entity2">The second <see cref="Quaneren.Core.Entities.Entity"/> to test.</param>
        /// <returns>A value indicating that the <paramref name="pair"/> has intersections on it for the <paramref name="entity1"/> and <paramref name="entity2"/> provided.</returns>
        private static bool HasPair(IntersectionPair pair, Entity entity1, Entity entity2)
        {
            return (pair.Entity1.PersistentId == entity1.PersistentId || pair.Entity2.PersistentId == entity1.PersistentId) && (pair.Entity1.PersistentId == entity2.PersistentId || pair.Entity2.PersistentId == entity2.PersistentId);
        }

        /// <summary>
        /// Determines if the provided pair has overlapping entities.
        /// </summary>
        /// <param name="pair">The pair to query.</param>
        /// <returns>True if the entities on the pair are overlapping, otherwise false.</returns>
        private static bool CheckOverlapping(IntersectionPair pair)
        {
            if (!(pair.Entity1 is CurveEntity) || !(pair.Entity2 is CurveEntity))
            {
                return false;
            }

            if (pair.Entity1.GetType() != pair.Entity2.GetType())
            {
                return false;
            }

            return SelectOverlappingEntities.AnyOverlappingCurveEntities(new ContinuousEntity[] { pair.Entity1, pair.Entity2 });
        }

        /// <summary>
        /// Gets all general intersection points plus intersections that can be derived from guides.
        /// </summary>
        /// <param name="editor">The current instance of the <see cref="IEditor"/> interface.</param>
        /// <param name="detectionDistance">Limit the intersections to the <see cref="detectionDistance"/> relative to the <see cref="snappingStartPoint"/>.</param>
        /// <param name="snappingStartPoint">The start point of the snapping operation.</param>
        /// <param name="excludedVisuals">Array of visuals to exclude in intersection calculation.</param>
        /// <returns>The points of intersection.</returns>
        /// <remarks>
        /// When many entities are in view, only the entities in the spatial grid cell of the start point are tested against the others.
        /// </remarks>
        private static IEnumerable<Point2d> GetIntersectionPoints(IEditor editor, double detectionDistance, Point? snappingStartPoint, params EntityVisual[] excludedVisuals)
        {
            // EditingSource is read on the canvas dispatcher, because this method may run off the
            // UI thread. If there is no canvas or dispatcher, null is returned. Callers that chain
            // Where onto the result would then throw.
            var editingSource = editor.Canvas?.Dispatcher?.Invoke(() => editor.EditingSource);
            if (editingSource == null)
            {
                return null;
            }

            var intersectionPoints = new List<Point2d>(MaximumEntityCountIntersectionThreshold);

            var entitiesToTest = editor
                .EntityVisuals.Interactive
                .Except(excludedVisuals.Select(v => v.Entity))
                .OfType<ContinuousEntity>()
                .Where(e => IsEntityInView(editor, e))
                .ToList()
                .AsReadOnly();

            if (editingSource.SettingsSource.PatternEditorSettings.IsCreatingSnapPointsFromElementIntersections && snappingStartPoint != null)
            {
                List<ContinuousEntity> entitiesCloseToSnapOrigin = new List<ContinuousEntity>();
                Point2d entitiesForLimitGeneration = editor.Canvas.Viewer.GetCanvasPoint(snappingStartPoint.Value.ToVector2()).ToPoint2d();
                SpatialGrid<Entity> lookup = editor.SelectionAssistant.SpatialGrid;

                // Below the threshold, every pair of entities in view is tested. At or above it,
                // only pairs that involve entities in the grid cell under the start point are
                // tested.
                if (entitiesToTest.Count < MaximumEntityCountIntersectionThreshold)
                {
                    entitiesCloseToSnapOrigin = entitiesToTest.ToList();
                }
                else
                {
                    var cell = lookup.GetCell(entitiesForLimitGeneration);
                    // If the start point has no cell, the close list stays empty and no entity
                    // pairs are produced. Guide intersections are still added below.
                    if (cell != null)
                    {
                        entitiesCloseToSnapOrigin = cell.OfType<ContinuousEntity>().ToList();
                    }
                }

                List<IntersectionPair> pairsToTest;

                int intersectionPairsTested = 0;
                pairsToTest = new List<IntersectionPair>();
                foreach (ContinuousEntity entity in entitiesToTest)
                {
                    foreach (ContinuousEntity closeEntity in entitiesCloseToSnapOrigin)
                    {
                        // The lookup by PersistentId drops the mirrored pair, so B with A is
                        // skipped when A with B exists. It also drops nothing for self-pairs, so
                        // an entity is paired with itself once. The linear search makes this step
                        // quadratic in the number of pairs.
                        if (!pairsToTest.Any(p => HasPair(p, entity, closeEntity)))
                        {
                            pairsToTest.Add(new IntersectionPair(entity, closeEntity));
                        }
                    }
                }

                var cts = new CancellationTokenSource();
                var options = new ParallelOptions { CancellationToken = cts.Token, MaxDegreeOfParallelism = Environment.ProcessorCount };

                var bag = new ConcurrentBag<Point2d>();

                Stopwatch timer = Stopwatch.StartNew();

                try
                {
                    // The time limit is checked after each pair. Pairs that are already running
                    // finish, so the total time can go a little over the setting.
                    TimeSpan duration = TimeSpan.FromMilliseconds(editor.EditingSource.SettingsSource.PatternEditorSettings.AllowedDurationCreatingIntersectionSnapPoints);

                    Parallel.ForEach(
                        pairsToTest,
                        options,
                        i =>
                            {
                                if (cts.IsCancellationRequested)
                                {
                                    return;
                                }

                                if (CheckOverlapping(i))
                                {
                                    return;
                                }

                                // ConcurrentBag is used because several worker threads add to it
                                // at the same time. Results from pairs that finished before
                                // cancellation are kept.
                                foreach (Point2d bp in i.Entity1.GetIntersectionPoints(i.Entity2, PointTolerance).ToList())
                                {
                                    bag.Add(bp);
                                }

                                // The read and the write are not atomic together, so concurrent
                                // increments can be lost. Nothing in this method reads the value.
                                Interlocked.Exchange(ref intersectionPairsTested, intersectionPairsTested + 1);

                                if (!cts.IsCancellationRequested && timer.ElapsedMilliseconds >= duration.TotalMilliseconds)
                                {
                                    cts.Cancel();
                                }
                            });
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    // This runs in finally, so the results gathered so far are kept even when the
                    // time limit cancels the loop.
                    intersectionPoints.AddRange(bag);
                    timer.Stop();
                }
            }

            if (editingSource.SettingsSource.PatternEditorSettings.IsCreatingSnapPointsFromGuideIntersections)
            {
                // Create snap points for entities and guides.
                foreach (var guide in editor.Guides)
                {
                    foreach (var entity in entitiesToTest)
                    {
                        intersectionPoints.AddRange(guide.GetIntersections(entity));
                    }
                }

                // Create snap points for guide intersections.
                foreach (var guide in editor.Guides)
                {
                    var guidesToTest = editor.Guides.Where(g => g != guide).ToList();
                    // Each pair of guides is visited twice, once from each side. The
                    // tolerance-based distinct step below removes the duplicates.
                    intersectionPoints.AddRange(guidesToTest.SelectMany(g => g.GetIntersections(guide)));
                }
            }
            // Points within PointTolerance of each other are merged into one.
            return intersectionPoints.DistinctWithTolerance((p1, p2) => p1.IsWithinCircle(p2, PointTolerance));
        }

        /// <summary>
        /// Gets the intesection snap points from a given collection of <see cref="IInteractivePoint"/> instances.
        /// </summary>
        /// <param name="editor">The current instance of the  <see cref="IEditor"/> instance.</param>
        /// <param name="interactivePoints">A collection of <see cref="IInteractivePoint"/> instances.</param>
        /// <param name="detectionDistance">Limit the intersections to the <see cref="detectionDistance"/> relative to the -<see cref="snappingStartPoint"/>.</param>
        /// <param name="snappingStartPoint">The <see cref="Point"/> to start snapping at.</param>
        /// <param name="excludedVisuals">The image to exclude from snapping.</param>
        public static IEnumerable<IInteractivePoint> GetIntersectionSnapPoints(IEditor editor, List<IInteractivePoint> interactivePoints, double detectionDistance, Point? snappingStartPoint, params EntityVisual[] excludedVisuals)
        {
            // Intersections that fall on an existing interactive point are dropped, so a second
            // marker is not drawn there.
            var snapPoints = GetIntersectionPoints(editor, detectionDistance, snappingStartPoint, excludedVisuals)
                .Where(p => !interactivePoints.Any(p2 => p2.Position.IsWithinCircle(p, PointTolerance)))
                .Select(p => BuildSnapPoint(editor, p, SnapPointProperty.Intersection))
                .ToList();

            if (snapPoints.Any())
            {
                editor.Canvas.AddRenderDescriptions(snapPoints.Select(p => p.RenderDescription));
            }

            return snapPoints;
        }

        /// <summary>
        /// Gets the infinite <see cref="Line2d"/> instance from a gien <see cref="GeometryPoint"/> instance.
        /// </summary>
        /// <param name="entity">The <see cref="LineEntity"/> instance to get the <see cref="Line2d"/> scenario from.</param>
        /// <param name="geometryPoint">The <see cref="GeometryPoint"/> instance to get the <see cref="Line2d"/> scenario from.</param>
        /// <returns>An instance of the <see cref="Line2d"/> type.</returns>
        private static Line2d GetLineSegmentFromLine(LineEntity entity, GeometryPoint geometryPoint)
        {
            // The line is oriented away from the dragged end. If the point sits on A, the line
            // runs from B to A. Callers use line.A, which is therefore the fixed opposite end.
            return geometryPoint.Position.IsWithinCircle(entity.A, GeometryTolerance) 
                ? new Line2d(entity.B, entity.A) 
                : new Line2d(entity.A, entity.B);
        }

        /// <summary>
        /// Gets the infinite <see cref="Line2d"/> instance from a gien <see cref="GeometryPoint"/> instance.
        /// </summary>
        /// <param name="entity">The <see cref="PolyEntity"/> instance to get the <see cref="Line2d"/> scenario from.</param>
        /// <param name="geometryPoint">The <see cref="GeometryPoint"/> instance to get the <see cref="Line2d"/> scenario from.</param>
        /// <returns>An instance of the <see cref="Line2d"/> type.</returns>
        private static Line2d GetLineSegmentFromPoly(PolyEntity entity, GeometryPoint geometryPoint)
        {
            var index = geometryPoint.PointIndex;
            if (index >= 0 && index < entity.Geometry.Count - 1)
            {
                // For a vertex that is not the last, the neighbour that follows becomes A. For the
                // last vertex, the one before becomes A. In both cases A is the adjacent fixed
                // vertex.
                return new Line2d(entity.Geometry[index + 1], entity.Geometry[index]);
            }

            if (index == entity.Geometry.Count - 1)
            {
                return new Line2d(entity.Geometry[index - 1], entity.Geometry[index]);
            }

            // An index outside the geometry throws. A poly with one point and index zero reaches
            // the first branch only when the count is greater than one, so it also ends up here.
            throw new InvalidOperationException("");
        }

        /// <summary>
        /// Gets the <see cref="Line2d"/> scenario for the <see cref="GeometryPointType"/>.
        /// </summary>
        /// <param name="geometryPoint">The <see cref="GeometryPoint"/> instance to get the <see cref="Line2d"/> scenario from.</param>
        /// <returns>An instance of the <see cref="Line2d"/> tyop., null if one can not be generated.</returns>
        private static Line2d? GetLineSegment(GeometryPoint geometryPoint)
        {
            switch (geometryPoint.ParentVisual.Entity)
            {
                case LineEntity line:
                    return GetLineSegmentFromLine(line, geometryPoint);
                case PolyEntity poly:
                    return GetLineSegmentFromPoly(poly, geometryPoint);
            }

            return null;
        }

        /// <summary>
        /// Gets the center and radius of a entity that has conical representation.
        /// </summary>
        /// <param name="entity">The entity to query.</param>
        /// <returns>A tuple indicating the center of the conic and its radius.</returns>
        private static (Point2d, double)? GetCenterAndRadiusOfConic(ContinuousEntity entity)
        {
            switch (entity)
            {
                case CircleEntity circle:
                    return (circle.Center, circle.Radius);
                case ArcEntity arc:
                    return (arc.Center, arc.Radius);
            }

            return null;
        }

        /// <summary>
        /// Gets a collection of <see cref="Point2d"/> instances that represent the snapping tangent points.
        /// </summary>
        /// <param name="entity">The <see cref="ContinuousEntity"/> instance to calculate the tangent points from.</param>
        /// <param name="center">The <see cref="Point2d"/> to calculate the tangent points from.</param>
        /// <returns>A collection of <see cref="Point2d"/> instances that represent the snapping tangent points.</returns>
        private static IEnumerable<Point2d> GetTangentPoints(ContinuousEntity entity, Point2d center)
        {
            var entityInfo = GetCenterAndRadiusOfConic(entity);
            if (!entityInfo.HasValue)
            {
                yield break;
            }

            var (entityCenter, entityRadius) = entityInfo.Value;

            var temporaryLine = new Line2d(center, entityCenter);
            // s is the squared tangent length from the external point, by Pythagoras. For example,
            // a distance of 5 to the centre and a radius of 3 give s = 16 and a tangent length of
            // 4.
            var s = temporaryLine.Length * temporaryLine.Length - entityRadius * entityRadius;
            // A point on or inside the circle has no tangent, so no points are returned.
            if (s <= 0)
            {
                yield break;
            }

            var l = Math.Sqrt(s);
            if (double.IsNaN(l))
            {
                yield break;
            }

            if (double.IsInfinity(l))
            {
                yield break;
            }

            // The circle around the external point with the tangent length as its radius meets the
            // entity exactly at the tangent points. It is a temporary entity that is never added
            // to the drawing.
            var perpenticularCircle = new CircleEntity(new Layer(), new List<Layer>().AsReadOnly(), new Circle2d(center, l, CircularDirection.Counterclockwise), new Seam(new Layer(), 1, SeamStyle.Extend), new DynamicEntityCollection().AsReadOnly());
            var points = entity.GetIntersectionPoints(perpenticularCircle, GeometryTolerance);
            foreach (var point in points)
            {
                yield return point;
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="SnapPoint"/> instances that represent the tangent points for a given <see cref="ContinuousEntity"/> and <see cref="Point2d"/>.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/> interface instance instance.</param>
        /// <param name="entity">The <see cref="ContinuousEntity"/> to create the tangents from.</param>
        /// <param name="center">The <see cref="Point2d"/> to create the tangets from.</param>
        /// <param name="interactivePoints">A collection of <see cref="IInteractivePoint"/> instances that represents all the snap points that have been created.</param>
        /// <returns>A collection of <see cref="SnapPoint"/> instances that represent the tangent points.</returns>
        private static IEnumerable<SnapPoint> GetTangentSnapPoints(IEditor editor, ContinuousEntity entity, Point2d center, List<IInteractivePoint> interactivePoints)
        {
            var points = GetTangentPoints(entity, center)
                .Where(p => !interactivePoints.Any(p2 => p2.Position.IsWithinCircle(p, PointTolerance)));

            foreach (var point in points)
            {
                yield return BuildSnapPoint(editor, point, SnapPointProperty.Tangent);
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="SnapPoint"/> instances that represent the tangent points for a given <see cref="GeometryPoint"/> instance.
        /// </summary>
        /// <param name="editor">The current instance of the <see cref="IEditor"/> interface.</param>
        /// <param name="geometryPoint">The <see cref="GeometryPoint"/> instance that represents the <see cref="SnapPoint"/> instance to create the tangent from.</param>
        /// <param name="interactivePoints">A collection of <see cref="IInteractivePoint"/> instances that represents all the snap points that have been created.</param>
        /// <param name="phantomEntities">A collection of phantom geometry entities based off the <see cref="StartViewPosition"/> that the session started at.</param>
        /// <returns>A collection of <see cref="SnapPoint"/> instances that represent the tangent points.</returns>
        public static IEnumerable<SnapPoint> GetTangentSnapPoints(IEditor editor, GeometryPoint geometryPoint, List<IInteractivePoint> interactivePoints, IEnumerable<ContinuousEntity> phantomEntities)
        {
            var line = GetLineSegment(geometryPoint);

            // With tangent snapping off, tangents are still built against the phantom
            // distance-guide entities only. Real entities are considered only when the setting is
            // on.
            if (!editor.EditingSource.SettingsSource.PatternEditorSettings.IsCreatingTangentSnapPoints)
            {
                // A geometry point with no line (one that is not on a line or poly) produces no
                // tangents. line.A is the fixed opposite end that the tangent is drawn from.
                var tempSnapPoints = line == null
                    ? new List<SnapPoint>()
                    : phantomEntities.Where(
                                     e => IsEntityInView(editor, e))
                                 .SelectMany(e => GetTangentSnapPoints(editor, e, line.Value.A, interactivePoints))
                                 .ToList();

                if (tempSnapPoints.Count > 0)
                {
                    editor.Canvas.AddRenderDescriptions(tempSnapPoints.Select(p => p.RenderDescription));
                }

                return tempSnapPoints;
            }

            var snapPoints = line == null ? new List<SnapPoint>() : editor.EntityVisuals.Interactive.OfType<ContinuousEntity>().Concat(phantomEntities).Where(e => IsEntityInView(editor, e)).SelectMany(e => GetTangentSnapPoints(editor, e, line.Value.A, interactivePoints)).ToList();

            if (snapPoints.Count > 0)
            {
                editor.Canvas.AddRenderDescriptions(snapPoints.Select(p => p.RenderDescription));
            }

            return snapPoints;
        }

        /// <summary>
        /// Gets a collection of <see cref="SnapPoint"/> instances that represent the tangent points for a given <see cref="Point2d"/> instance.
        /// </summary>
        /// <param name="editor">The current instance of the <see cref="IEditor"/> interface.</param>
        /// <param name="position">The <see cref="Point2d"/> instance that the tangent is going to be created from.</param>
        /// <param name="interactivePoints">A collection of <see cref="IInteractivePoint"/> instances that represents all the snap points that have been created.</param>
        /// <param name="phantomEntities">A collection of phantom geometry entities based off the <see cref="StartViewPosition"/> that the session started at.</param>
        /// <returns>A collection of <see cref="SnapPoint"/> instances that represent the tangent points.</returns>
        public static IEnumerable<SnapPoint> GetTangentSnapPoints(IEditor editor, Point2d position, List<IInteractivePoint> interactivePoints, IEnumerable<ContinuousEntity> phantomEntities)
        {
            if (!editor.EditingSource.SettingsSource.PatternEditorSettings.IsCreatingTangentSnapPoints)
            {
                var tempSnapPoints = phantomEntities.Where(e => IsEntityInView(editor, e)).SelectMany(e => GetTangentSnapPoints(editor, e, position, interactivePoints)).ToList();
                if (tempSnapPoints.Count > 0)
                {
                    editor.Canvas.AddRenderDescriptions(tempSnapPoints.Select(p => p.RenderDescription));
                }

                return tempSnapPoints;
            }

            var snapPoints = editor.EntityVisuals.Interactive.OfType<ContinuousEntity>().Concat(phantomEntities).Where(e => IsEntityInView(editor, e)).SelectMany(e => GetTangentSnapPoints(editor, e, position, interactivePoints)).ToList();
            if (snapPoints.Count > 0)
            {
                editor.Canvas.AddRenderDescriptions(snapPoints.Select(p => p.RenderDescription));
            }

            return snapPoints;
        }

        /// <summary>
        /// Gets a collection of perpendicular <see cref="Point2d"/> instances for a given <see cref="Line2d"/> instance.
        /// </summary>
        /// <param name="line">The <see cref="Line2d"/> to calculate the perpendicular point from, indicated by <see cref="point"/>.</param>
        /// <param name="point">The <see cref="Point2d"/> to test the <see cref="line"/> against for perpendicular points.</param>
        /// <param name="tolerance">The tolerance that the snapping should use when snapping to a perpendicular point.</param>
        /// <returns>A <see cref="Point2d"/> instance representing the perpendicular <see cref="Point2d"/> instance for the provided <see cref="line"/> and <see cref="point"/>.</returns>
        private static Point2d? GetPerpendicularPointFromLine(Line2d line, Point2d point, double tolerance)
        {
            var perpendicular = line.Perpendicular(point);

            // A foot that is off the segment, or that coincides with an endpoint, the midpoint or
            // the source point, is dropped, because those positions are already covered by other
            // snap points.
            return line.IsCloseEnough(perpendicular, GeometryTolerance)
                   && !perpendicular.IsWithinCircle(line.A, tolerance)
                   && !perpendicular.IsWithinCircle(line.B, tolerance)
                   && !perpendicular.IsWithinCircle(line.Center(), tolerance)
                   && !perpendicular.IsWithinCircle(point, tolerance)
                       ? perpendicular
                       : (Point2d?)null;
        }

        /// <summary>
        /// Gets a collection of perpendicular <see cref="Point2d"/> instances for a given <see cref="LineEntity"/> instance.
        /// </summary>
        /// <param name="entity">The <see cref="LineEntity"/> to calculate the perpendicular point from, indicated by <see cref="point"/>.</param>
        /// <param name="point">The <see cref="Point2d"/> to test the <see cref="entity"/> against for perpendicular points.</param>
        /// <param name="tolerance">The tolerance that the snapping should use when snapping to a perpendicular point.</param>
        /// <returns>A <see cref="Point2d"/> instance representing the perpendicular <see cref="Point2d"/> instance for the provided <see cref="entity"/> and <see cref="point"/>.</returns>
        private static IEnumerable<Point2d?> GetPerpendicularPointFromLine(LineEntity entity, Point2d point, double tolerance)
        {
            yield return GetPerpendicularPointFromLine(entity.Geometry, point, tolerance);
        }

        /// <summary>
        /// Gets a collection of perpendicular <see cref="Point2d"/> instances for a given <see cref="PolyEntity"/> instance.
        /// </summary>
        /// <param name="entity">The <see cref="PolyEntity"/> to calculate the perpendicular point from, indicated by <see cref="point"/>.</param>
        /// <param name="point">The <see cref="Point2d"/> to test the <see cref="entity"/> against for perpendicular points.</param>
        /// <param name="tolerance">The tolerance that the snapping should use when snapping to a perpendicular point.</param>
        /// <returns>A <see cref="Point2d"/> instance representing the perpendicular <see cref="Point2d"/> instance for the provided <see cref="entity"/> and <see cref="point"/>.</returns>
        private static IEnumerable<Point2d?> GetPerpendicularPointFromPoly(PolyEntity entity, Point2d point, double tolerance)
        {
            return entity.Geometry.Segments.Select(s => GetPerpendicularPointFromLine(s, point, tolerance));
        }

        /// <summary>
        /// Gets a collection of perpendicular <see cref="Point2d"/> instances for a given <see cref="Entity"/> instance.
        /// </summary>
        /// <param name="entity">The <see cref="Entity"/> to calculate the perpendicular point from, indicated by <see cref="point"/>.</param>
        /// <param name="point">The <see cref="Point2d"/> to test the <see cref="entity"/> against for perpendicular points.</param>
        /// <param name="tolerance">The tolerance that the snapping should use when snapping to a perpendicular point.</param>
        /// <returns>A <see cref="Point2d"/> instance representing the perpendicular <see cref="Point2d"/> instance for the provided <see cref="entity"/> and <see cref="point"/>.</returns>
        private static IEnumerable<Point2d?> GetPerpendicularPoint(Entity entity, Point2d point, double tolerance)
        {
            switch (entity)
            {
                case LineEntity line:
                    return GetPerpendicularPointFromLine(line, point, tolerance);
                case PolyEntity poly:
                    return GetPerpendicularPointFromPoly(poly, point, tolerance);
            }

            // Other entity types give null rather than an empty sequence. Callers have to handle
            // that.
            return null;
        }

        /// <summary>
        /// Gets the collective <see cref="Point2d"/> instances for a given <see cref="IEditor"/> instance, <see cref="GeometryPoint"/> instance and a collection of <see cref="IInteractivePoint"/> instances.
        /// </summary>
        /// <param name="editor">The current instance of the <see cref="IEditor"/> interface.</param>
        /// <param name="geometryPoint">The <see cref="GeometryPoint"/> instance to validate the perpendicular <see cref="Point2d"/> instances.</param>
        /// <param name="interactivePoints">A collection of <see cref="IInteractivePoint"/> instances that represents all the snap points that have been created.</param>
        /// <param name="tolerance">The tolerance that the snapping should use when snapping to a perpendicular point.</param>
        /// <returns>A collection of <see cref="Point2d"/> instances that represent perpendicular points.</returns>
        private static IEnumerable<Point2d> GetPerpendicularPoints(IEditor editor, GeometryPoint geometryPoint, List<IInteractivePoint> interactivePoints, double tolerance)
        {
            var line = GetLineSegment(geometryPoint);
            if (line == null)
            {
                yield break;
            }

            if (editor.EditingSource.SettingsSource.PatternEditorSettings.IsCreatingPerpendicularSnapPoints)
            {
                // The entity that owns the dragged point is excluded, so a line never snaps
                // perpendicular to itself.
                IEnumerable<Point2d?> points = editor.EntityVisuals.Interactive
                                                     .Where(e => editor.EntityVisuals[e] != geometryPoint.ParentVisual && IsEntityInView(editor, e))
                                                     .SelectMany(e => GetPerpendicularPoint(e, line.Value.A, tolerance) ?? new List<Point2d?>());

                foreach (var point in points.Where(p => p.HasValue && !interactivePoints.Any(p2 => p2.Position.IsWithinCircle(p.Value, PointTolerance))))
                {
                    yield return point.Value;
                }
            }

            if (editor.EditingSource.SettingsSource.PatternEditorSettings.IsCreatingPerpendicularSnapPointsOnGuides)
            {
                IEnumerable<IEnumerable<Point2d?>> points = editor.Guides
                    .Select(g => g.GenerateEntities().OfType<LineEntity>())
                    .SelectMany(
                        entities => entities.ToList(),
                        (entities, entity) => GetPerpendicularPointFromLine(entity, line.Value.A, tolerance));

                foreach (var point in points.SelectMany(c => c).Where(p => p.HasValue && !interactivePoints.Any(p2 => p2.Position.IsWithinCircle(p.Value, PointTolerance))))
                {
                    yield return point.Value;
                }
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="SnapPoint"/> instances with a <see cref="SnapPointProperty.Perpendicular"/> value set for the <see cref="SnapPoint.Property"/> property.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/> interface instance instance.</param>
        /// <param name="geometryPoint">The <see cref="Point2d"/> to test the <see cref="editor"/> against for <see cref="SnapPointProperty.Perpendicular"/>.</param>
        /// <param name="interactivePoints">A collection of <see cref="IInteractivePoint"/> instances that represents all the snap points that have been created.</param>
        /// <param name="tolerance">The tolerance that the snapping should use when snapping to a <see cref="SnapPointProperty.Perpendicular"/> value.</param>
        /// <returns>A collection of <see cref="SnapPoint"/> instance representing the <see cref="SnapPointProperty.Perpendicular"/> <see cref="EntityVisual"/> instances that are snappable to the scenaraio.</returns>
        public static IEnumerable<SnapPoint> GetPerpendicularSnapPoints(IEditor editor, GeometryPoint geometryPoint, List<IInteractivePoint> interactivePoints, double tolerance = PointTolerance)
        {
            var points = GetPerpendicularPoints(editor, geometryPoint, interactivePoints, tolerance)
                .Select(p => BuildSnapPoint(editor, p, SnapPointProperty.Perpendicular))
                .ToList();

            if (points.Count > 0)
            {
                editor.Canvas.AddRenderDescriptions(points.Select(p => p.RenderDescription));
            }

            return points;
        }

        /// <summary>
        /// Gets a collection of perpendicular <see cref="Point2d"/> instances for a given <see cref="Point2d"/> instance and a collection of <see cref="IInteractivePoint"/> instances.
        /// </summary>
        /// <param name="editor">The current instance of the <see cref="IEditor"/> interface.</param>
        /// <param name="position">The <see cref="Point2d"/> instance to validate the perpendicular <see cref="Point2d"/> instances.</param>
        /// <param name="interactivePoints">A collection of <see cref="IInteractivePoint"/> instances that represents all the snap points that have been created.</param>
        /// <param name="tolerance">The tolerance that the snapping should use when snapping to a perpendicular point.</param>
        /// <returns>A collection of <see cref="Point2d"/> instances that represent perpendicular points.</returns>
        private static IEnumerable<Point2d> GetPerpendicularPoints(IEditor editor, Point2d position, List<IInteractivePoint> interactivePoints, double tolerance)
        {
            if (editor.EditingSource.SettingsSource.PatternEditorSettings.IsCreatingPerpendicularSnapPoints)
            {
                var points = editor.EntityVisuals.Interactive.Where(e => IsEntityInView(editor, e)).Select(e => GetPerpendicularPoint(e, position, tolerance)).Where(e => e != null);

                foreach (var point in points.SelectMany(p => p).Where(p => p.HasValue && !interactivePoints.Any(p2 => p2.Position.IsWithinCircle(p.Value, PointTolerance))))
                {
                    yield return point.Value;
                }
            }

            if (editor.EditingSource.SettingsSource.PatternEditorSettings.IsCreatingPerpendicularSnapPointsOnGuides)
            {
                IEnumerable<IEnumerable<Point2d?>> points = editor.Guides
                    .Select(g => g.GenerateEntities().OfType<LineEntity>())
                    .SelectMany(
                        entities => entities.ToList(),
                        (entities, entity) => GetPerpendicularPointFromLine(entity, position, tolerance));

                foreach (var point in points.SelectMany(c => c).Where(p => p.HasValue && !interactivePoints.Any(p2 => p2.Position.IsWithinCircle(p.Value, PointTolerance))))
                {
                    yield return point.Value;
                }
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="SnapPoint"/> instances with a <see cref="SnapPointProperty.Perpendicular"/> value set for the <see cref="SnapPoint.Property"/> property.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/> interface instance instance.</param>
        /// <param name="position">The <see cref="Point2d"/> instance to snap off.</param>
        /// <param name="interactivePoints">A collection of <see cref="IInteractivePoint"/> instances that represents all the snap points that have been created.</param>
        /// <param name="tolerance">The tolerance that the snapping should use when snapping to a <see cref="SnapPointProperty.Perpendicular"/> value.</param>
        /// <returns>A collection of <see cref="SnapPoint"/> instance representing the <see cref="SnapPointProperty.Perpendicular"/> <see cref="EntityVisual"/> instances that are snappable to the scenaraio.</returns>
        public static IEnumerable<SnapPoint> GetPerpendicularSnapPoints(IEditor editor, Point2d position, List<IInteractivePoint> interactivePoints, double tolerance = PointTolerance)
        {
            var points = GetPerpendicularPoints(editor, position, interactivePoints, tolerance)
                .Select(p => BuildSnapPoint(editor, p, SnapPointProperty.Perpendicular))
                .ToList();

            if (points.Count > 0)
            {
                editor.Canvas.AddRenderDescriptions(points.Select(p => p.RenderDescription));
            }

            return points;
        }

        /// <summary>
        /// Gets the value if the <see cref="Entity"/> is inside the <see cref="IPatternEditor"/> view.
        /// </summary>
        /// <param name="editor">The <see cref="IEditor"/> interface instance.</param>
        /// <param name="entity">The entity to determine the value of.</param>
        /// <returns>true if the given entity is in view, otherwise false.</returns>
        private static bool IsEntityInView(IEditor editor, Entity entity)
        {
            var viewPortRect = new RectangleF(0, 0, (float)editor.Canvas.ActualWidth, (float)editor.Canvas.ActualHeight);
            return editor.Canvas.Viewer.View.IsInView(viewPortRect, entity.GetBounds().ToRectangleF());
        }

        /// <summary>
        /// Gets the value of the <see cref="IInteractivePoint.Position"/> is inside the view.
        /// </summary>
        /// <param name="interactivePoint">The <see cref="IInteractivePoint"/> to determine the value of.</param>
        /// <returns>True if the given interactive point is in the view, otherwise false.</returns>
        private bool IsInteractivePointInView(IInteractivePoint interactivePoint)
        {
            var interactivePointViewPosition = Canvas.Viewer.GetViewPoint(interactivePoint.Position.ToVector2());
            var viewRectangleF = new RectangleF(0, 0, (float)Canvas.ActualWidth, (float)Canvas.ActualHeight);
            return viewRectangleF.Contains(interactivePointViewPosition);
        }

        /// <summary>
        /// Builds intersection, tangent and perpendicular snap points for the given mode.
        /// </summary>
        /// <param name="mode">The <see cref="SnapControllerMode"/> to build the <see cref="SnapPoint"/> instances from.</param>
        /// <param name="interactivePoints">The current collection of <see cref="IInteractivePoint"/> instances to attach the <see cref="SnapPoint"/> to.</param>
        /// <param name="geometryPoint">The <see cref="GeometryPoint"/> to build the geometry point from.</param>
        /// <returns>A collection of <see cref="SnapPoint"/> instances to bind to <see cref="IInteractivePoint"/> on this <see cref="Editor"/> instance.</returns>
        private IEnumerable<IInteractivePoint> BuildAdditionalSnapPoints(SnapControllerMode mode, IEnumerable<IInteractivePoint> interactivePoints, GeometryPoint geometryPoint)
        {
            // The origin point only acts as a placeholder. It is null while grid snapping is
            // active, and is otherwise built at the origin. GetTargetPointOrPosition treats a
            // target at the origin as a grid point.
            var gridSnapPoint = Editor.IsSnappingToGrid && Editor.Canvas.GridProperties != null ? null : BuildSnapPoint(Editor, Point2d.Zero);
            var phantomEntities = (EditingSource.SettingsSource.PatternEditorSettings.IsCreatingTangentSnapPointsOnDistanceGuides
                ? Guides.OfType<DistanceGuideVisual>().SelectMany(g => g.GenerateEntities())
                : new List<ContinuousEntity>()).ToList();

            // Guides are added as targets only when snapping to a guide centre is allowed.
            var transientGuides = EditingSource.SettingsSource.PatternEditorSettings.IsAllowingSnappingToGuideCenter ? Guides : new ObservableCollection<GuideVisual>();
            // The list is taken once, so every generator filters against the same base points and
            // not against each other's results.
            var tempInteractivePoints = interactivePoints.ToList();

            switch (mode)
            {
                case CursorPointMode cursorPointMode:
                    return interactivePoints.Except(cursorPointMode.ExcludedInteractivePoints)
                                            .Concat(new[] { gridSnapPoint }.Where(p => p != null))
                                            .Concat(GetIntersectionSnapPoints(Editor, tempInteractivePoints, EditingSource.SettingsSource.PatternEditorSettings.SnapPointDetectionRadius, StartViewPosition))
                                            .Concat(transientGuides);
                case InteractivePointMode _:
                    {
                        if (geometryPoint == null)
                        {
                            throw new InvalidOperationException("Geometry point can not be null with the snapping mode.");
                        }

                        var impracticalInteractivePoints = GeometryPointSnappingRules.GetImpracticalInteractivePoints(geometryPoint).ToList();

                        // Points that are not practical to snap to are hidden, but the dragged
                        // point itself stays visible.
                        impracticalInteractivePoints.Except(new[] { geometryPoint }).ForEach(p => p.IsVisible = false);

                        return interactivePoints.Except(impracticalInteractivePoints)
                                                .Concat(new[] { gridSnapPoint }.Where(p => p != null))
                                                .Concat(GetIntersectionSnapPoints(Editor, tempInteractivePoints, EditingSource.SettingsSource.PatternEditorSettings.SnapPointDetectionRadius, StartViewPosition))
                                                .Concat(GetTangentSnapPoints(Editor, geometryPoint, tempInteractivePoints, phantomEntities))
                                                .Concat(GetPerpendicularSnapPoints(Editor, geometryPoint, tempInteractivePoints))
                                                .Concat(transientGuides);
                    }

                case InteractivePointWithEntityMode _:
                    {
                        if (geometryPoint == null)
                        {
                            throw new InvalidOperationException("Geometry point can not be null with the snapping mode.");
                        }
                        // All points of the selected entities are excluded, so a moved entity
                        // cannot snap to itself.
                        return interactivePoints.Except(EntityVisuals.SelectedInteractive.SelectMany(e => EntityVisuals[e].AllInteractivePoints))
                                                .Concat(new[] { gridSnapPoint }.Where(p => p != null))
                                                .Concat(GetIntersectionSnapPoints(Editor, tempInteractivePoints, EditingSource.SettingsSource.PatternEditorSettings.SnapPointDetectionRadius, StartViewPosition))
                                                .Concat(transientGuides);
                    }

                case InteractivePointWithScalingMode _:
                    {
                        if (geometryPoint == null)
                        {
                            throw new InvalidOperationException("Geometry point can not be null with the snapping mode.");
                        }

                        var sourceGeometryPoints = new List<GeometryPoint>();
                        if (CurrentState is DragGeometryPointsWithScaling stateWithScaling)
                        {
                            sourceGeometryPoints.AddRange(stateWithScaling.GeometryPoints);
                        }
                        else if (CurrentState is SnapGeometryPointsWithScaling scaling)
                        {
                            sourceGeometryPoints.AddRange(scaling.GeometryPoints);
                        }
                        else
                        {
                            throw new ArgumentOutOfRangeException(nameof(CurrentState));
                        }

                        var geometryPoints = sourceGeometryPoints.Select(p => p.ParentVisual).Distinct().SelectMany(v => v.GeometryPoints).ToList();
                        // All points of every visual being scaled are excluded as targets and
                        // hidden, except the active one.
                        geometryPoints.Except(new[] { geometryPoint }).ForEach(p => p.IsVisible = false);

                        return interactivePoints.Except(geometryPoints)
                                                .Concat(new[] { gridSnapPoint }.Where(p => p != null))
                                                .Concat(GetIntersectionSnapPoints(Editor, tempInteractivePoints, EditingSource.SettingsSource.PatternEditorSettings.SnapPointDetectionRadius, StartViewPosition))
                                                .Concat(GetTangentSnapPoints(Editor, geometryPoint, tempInteractivePoints, phantomEntities))
                                                .Concat(GetPerpendicularSnapPoints(Editor, geometryPoint, tempInteractivePoints))
                                                .Concat(transientGuides);
                    }

                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        /// <summary>
        /// Queries the active entity visual for phantom snap points to add for creating bezier curves.
        /// </summary>
        /// <returns>If necessary, a collection of <see cref="InteractivePoints"/> instances for the active <see cref="EntityVisual"/> instance.</returns>
        private IEnumerable<IInteractivePoint> GetPhantomInteractivePoints()
        {
            var visual = ActiveInteractivePoints.FirstOrDefault()?.ParentVisual;
            if (visual == null)
            {
                return new IInteractivePoint[0];
            }

            // Phantom points are added only for a visual that is still being drawn and is not yet
            // in EntityVisuals.
            if (EntityVisuals.ContainsKey(visual.Entity))
            {
                return new IInteractivePoint[0];
            }

            switch (visual.Entity)
            {
                case PolyEntity poly:
                    {
                        var snapPoints = visual.SnapPoints.Where(p => p.Property.Equals(SnapPointProperty.Midpoint)).ToList();

                        // The last two midpoints belong to the segments that are still changing,
                        // so they are left out.
                        var tempSnapPoints = snapPoints.Take(snapPoints.Count - 2).Concat(visual.SnapPoints.Where(p => !p.Property.Equals(SnapPointProperty.Midpoint))).ToList();

                        var segmentCount = poly.Geometry.Segments.Count();
                        if (segmentCount > 1)
                        {
                            var segment = poly.Geometry.Segments.ElementAt(segmentCount - 2);
                            var centerSnapPoint = tempSnapPoints.FirstOrDefault(p => p.Property.Equals(SnapPointProperty.Center));
                            // A centre snap point that lies on the second-last segment moves along
                            // with the drawing, so it is removed.
                            if (centerSnapPoint != null && segment.IsPointOnLineSegment(centerSnapPoint.Position, GeometryTolerance))
                            {
                                tempSnapPoints.Remove(centerSnapPoint);
                            }
                        }

                        return visual.GeometryPoints.Where(p => p.PointType != GeometryPointType.End).Cast<IInteractivePoint>().Concat(tempSnapPoints);
                    }

                case SplineEntity _:
                    return visual.GeometryPoints.Where(p => p.PointType != GeometryPointType.End).Cast<IInteractivePoint>().Concat(visual.SnapPoints);

                case BezierGroupEntity _:
                    {
                        var geometryPointCount = visual.GeometryPoints.Count;
                        // Four geometry points means a single segment that is still in progress,
                        // so it gives no phantom points.
                        if (geometryPointCount == 4)
                        {
                            return new IInteractivePoint[0];
                        }

                        // The last five points are the segment that is still changing. The loop
                        // hides three of them and takes none of the five as targets.
                        visual.GeometryPoints[geometryPointCount - 5].IsVisible = false;
                        visual.GeometryPoints[geometryPointCount - 4].IsVisible = false;
                        visual.GeometryPoints[geometryPointCount - 3].IsVisible = false;

                        return visual.GeometryPoints.Take(geometryPointCount - 5).Cast<IInteractivePoint>().Concat(visual.SnapPoints);
                    }
            }

            return new IInteractivePoint[0];
        }

        /// <summary>
        /// Builds the mid geometry point, rectangle and selection elemnt ellipse.
        /// </summary>
        private void BuildCursorPointPreviews()
        {
            var fillBrush = (int)Editor.Brushes.Common[PatternBrush.Disabled];
            var lineBrush = (int)Editor.Brushes.Common[PatternBrush.Disabled];

            _cursorPoint1RenderDescription = GeometryPointBuilder.BuildMidGeometryPoint(Editor, Point2d.Zero, fillBrush, lineBrush, false);
            _cursorPoint1RenderDescription.ZOrder = PatternRenderingZOrders.IntersectionPoint;

            _cursorPoint2RenderDescription = GeometryPointBuilder.BuildGeometryPointSelectionEllipse(Editor, Point2d.Zero, fillBrush, -1, false);
            _cursorPoint2RenderDescription.ZOrder = PatternRenderingZOrders.IntersectionPoint + 1;

            _cursorPoint3RenderDescription = GeometryPointBuilder.BuildLargerCenterGeometryPoint(Editor, Point2d.Zero, fillBrush, lineBrush, false);
            _cursorPoint3RenderDescription.ZOrder = PatternRenderingZOrders.IntersectionPoint;

            _cursorPoint4RenderDescription = GeometryPointBuilder.BuildLargerGeometryPointSelectionRectangle(Editor, Point2d.Zero, fillBrush, -1, false);
            _cursorPoint4RenderDescription.ZOrder = PatternRenderingZOrders.IntersectionPoint + 1;

            // All four previews are added once per session and start hidden.
            // UpdateCursorPointPreviews only moves them and toggles their visibility.
            Canvas.AddRenderDescriptions(AllCursorPointRenderDescriptions, RenderDescriptionFlags.NormalRenderInBitmapRendering);

            var midPointRenderDescriptions = new[] { _cursorPoint1RenderDescription };
            var rectangleRenderDescriptions = new[] { _cursorPoint2RenderDescription };
            var combinedRenderDescriptions = new[] { _cursorPoint1RenderDescription, _cursorPoint2RenderDescription };
            var largeCenterRenderDescriptions = new[] { _cursorPoint3RenderDescription, _cursorPoint4RenderDescription };

            _cursorPointMappings.Clear();
            _cursorPointMappings.Add(typeof(GeometryPoint), combinedRenderDescriptions);
            _cursorPointMappings.Add(typeof(SnapPoint), combinedRenderDescriptions);
            _cursorPointMappings.Add(typeof(GridPoint), combinedRenderDescriptions);
            _cursorPointMappings.Add(typeof(GuidePoint), combinedRenderDescriptions);
            // A notch uses the larger centre previews, like a centre geometry point.
            _cursorPointMappings.Add(typeof(NotchPoint), largeCenterRenderDescriptions);
            _cursorPointMappings.Add(typeof(GeometryElement), midPointRenderDescriptions);
            _cursorPointMappings.Add(typeof(EllipseElement), rectangleRenderDescriptions);
            _cursorPointMappings.Add(typeof(RectangleElement), rectangleRenderDescriptions);
        }

        /// <summary>
        /// Clears the mid geometry point, rectangle and selection elemnt ellipse.
        /// </summary>
        private void ClearCursorPointPreviews()
        {
            _cursorPointMappings.Clear();

            var allRenderDescriptions = AllCursorPointRenderDescriptions.Where(r => r != null).ToList();
            if (allRenderDescriptions.Count == 0)
            {
                return;
            }

            Canvas.RemoveRenderDescriptions(allRenderDescriptions, true);
            _cursorPoint1RenderDescription = null;
            _cursorPoint2RenderDescription = null;
            _cursorPoint3RenderDescription = null;
            _cursorPoint4RenderDescription = null;
        }

        /// <summary>
        /// Hides all the cursor point previews.
        /// </summary>
        private void HideAllCursorPointPreviews()
        {
            if (_cursorPoint1RenderDescription != null)
            {
                _cursorPoint1RenderDescription.IsVisible = false;
            }

            if (_cursorPoint2RenderDescription != null)
            {
                _cursorPoint2RenderDescription.IsVisible = false;
            }

            if (_cursorPoint3RenderDescription != null)
            {
                _cursorPoint3RenderDescription.IsVisible = false;
            }

            if (_cursorPoint4RenderDescription != null)
            {
                _cursorPoint4RenderDescription.IsVisible = false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the cursor point previews are visible (i.e rectangle or mid point).
        /// </summary>
        public bool IsCursorPointPreviewVisible
        {
            get
            {
                return _isCursorPointPreviewVisible;
            }

            set
            {
                // Every assignment hides the previews until the next Snap moves them again.
                Set(() => IsCursorPointPreviewVisible, ref _isCursorPointPreviewVisible, value);
                HideAllCursorPointPreviews();
            }
        }

        /// <summary>
        /// Enables the given snapping mode. If an editing operation is currently being performed, it will be
        /// disabled first. If the mode's allowed modifier keys does not match the mode during the <see cref="SnapController"/> operation, the
        /// method will exit without enabling the mode.
        /// </summary>
        /// <param name="mode">The mode to enable.</param>
        /// <exception cref="ArgumentNullException"><paramref name="mode" /> is null.</exception>
        public void Enable(SnapControllerMode mode)
        {
            if (mode == null)
            {
                throw new ArgumentNullException(nameof(mode));
            }

            if (Mode != null)
            {
                Disable(true);
            }

            // The mode is only entered when the pressed modifier keys match its allowed keys
            // exactly. On a mismatch the earlier mode has already been disabled, so the controller
            // stays off.
            if (CurrentModifierFlags != mode.AllowedModifierKeys)
            {
                return;
            }

            // The start position is captured before the mode-specific setup, because
            // GetIntersectionPoints uses it to pick the spatial grid cell.
            StartViewPosition = InputEventManager.TrackedPoint;

            ReadOnlyCollection<Entity> excludedEntities = new List<Entity>().AsReadOnly();

            switch (mode)
            {
                case InteractivePointMode interactivePointMode:
                    {
                        ActiveInteractivePoints = interactivePointMode.InteractivePoints;
                        break;
                    }

                case InteractivePointWithEntityMode interactivePointWithEntityMode:
                    {
                        ActiveInteractivePoints = new[] { interactivePointWithEntityMode.InteractivePoint }.ToList().AsReadOnly();
                        excludedEntities = interactivePointWithEntityMode.ExcludedEntities;
                        break;
                    }

                case InteractivePointWithScalingMode interactivePointWithScalingMode:
                {
                    ActiveInteractivePoints = interactivePointWithScalingMode.InteractivePoints;
                    break;
                }

                case CustomInteractivePointsMode customInteractivePointsMode:
                    {
                        SetupForCustomInteractivePointMode(customInteractivePointsMode);
                        // The custom mode sets its own points and starts snapping inside
                        // SetupForCustomInteractivePointMode. It skips point limiting, the cursor
                        // previews and the detection marquee.
                        return;
                    }

                default:
                    {
                        // When nothing is near the cursor, the active set is empty rather than
                        // null, so the later First and Any calls stay valid.
                        ActiveInteractivePoints = SelectionAssistant.ClosestInteractivePoint != null
                            ? new[] { SelectionAssistant.ClosestInteractivePoint }.ToList().AsReadOnly()
                            : new List<IInteractivePoint>().AsReadOnly();
                        break;
                    }
            }

            // Get all interactive points to snap to
            var tempInteractivePoints = EntityVisuals.Interactive
                                                     .Except(excludedEntities)
                                                     .SelectMany(e => EntityVisuals[e].AllInteractivePoints)
                                                     .Concat(GetPhantomInteractivePoints())
                                                     .Where(p => p.CanSnap && IsInteractivePointInView(p))
                                                     .ToList();

            var maximumCountPointCount = tempInteractivePoints.Count;

            // First, remove all snap points (greatest in count)
            if (tempInteractivePoints.Count > MaximumSnapPoints)
            {
                // The points are thinned in stages until the count is at most MaximumSnapPoints.
                // Generated SnapPoint instances go first. Each later stage keeps only
                // GeometryPoint instances, so notch, grid and guide points are gone from the
                // second stage on.
                tempInteractivePoints = tempInteractivePoints.Where(p => !(p is SnapPoint)).ToList();
            }

            // Remove all vertex points, handle points, etc... until we meet the maximum (if not already met)
            if (tempInteractivePoints.Count > MaximumSnapPoints)
            {
                // From this stage on, every filter keeps only GeometryPoint instances without the
                // named type. The earlier removals still hold, so each stage narrows the set
                // further.
                tempInteractivePoints = tempInteractivePoints.Where(p => p is GeometryPoint r && r.PointType != GeometryPointType.Center).ToList();
            }

            if (tempInteractivePoints.Count > MaximumSnapPoints)
            {
                tempInteractivePoints = tempInteractivePoints.Where(p => p is GeometryPoint r && r.PointType != GeometryPointType.Midpoint).ToList();
            }

            if (tempInteractivePoints.Count > MaximumSnapPoints)
            {
                tempInteractivePoints = tempInteractivePoints.Where(p => p is GeometryPoint r && r.PointType != GeometryPointType.Handle).ToList();
            }

            if (tempInteractivePoints.Count > MaximumSnapPoints)
            {
                tempInteractivePoints = tempInteractivePoints.Where(p => p is GeometryPoint r && r.PointType != GeometryPointType.Point).ToList();
            }

            if (tempInteractivePoints.Count > MaximumSnapPoints)
            {
                tempInteractivePoints = tempInteractivePoints.Where(p => p is GeometryPoint r && r.PointType != GeometryPointType.Start).ToList();
            }

            // This is true when any stage above removed points. In that case the extra
            // intersection, tangent and perpendicular snap points are not built below, so the
            // limited set is not grown again.
            bool didHitInteractivePointsForShowDistance = maximumCountPointCount > tempInteractivePoints.Count;

            var closestGeometryPoint = ActiveInteractivePoints.FirstOrDefault(p => p is GeometryPoint) as GeometryPoint;

            if (didHitInteractivePointsForShowDistance)
            {
                // A limited session uses only the thinned points. BuildAdditionalSnapPoints is
                // skipped, so a dense drawing gets no grid, intersection, tangent, perpendicular
                // or guide candidates.
                InteractivePoints = tempInteractivePoints.AsReadOnly();
                LimitsChanged?.Invoke(this, new SnapControllerLimitsChangedEventArgs(true));
            }
            else
            {
                LimitsChanged?.Invoke(this, new SnapControllerLimitsChangedEventArgs(false));
                // LimitsChanged is raised before the additional snap points are built, so handlers
                // already know that the set is unlimited while it is still being built.
                InteractivePoints = BuildAdditionalSnapPoints(mode, tempInteractivePoints, closestGeometryPoint).ToList().AsReadOnly();
            }

            var renderDescriptions = new List<RenderDescription>();

            // Geometry, notch and snap points have their render descriptions flagged and are then
            // hidden. FindClosestInteractivePoint shows them again once the cursor is within the
            // detection radius. Guides return early, so they are neither flagged nor hidden.
            InteractivePoints.ForEach(
                p =>
                    {
                        switch (p)
                        {
                            case GeometryPoint _:
                            case NotchPoint _:
                            case SnapPoint _:
                                renderDescriptions.AddRange(p.RenderDescriptions);
                                break;
                            case GuideVisual _:
                                return;
                        }

                        p.IsVisible = false;
                    });

            Canvas.AddFlaggedRenderDescriptions(renderDescriptions, RenderDescriptionFlags.NormalRenderInBitmapRendering);

            InteractiveVisuals = InteractivePoints
                                 .Select(p => p.ParentVisual as EntityVisual)
                                 .Where(p => p != null)
                                 .Distinct()
                                 .ToList()
                                 .AsReadOnly();

            // ResetInteractiveVisuals only visits InteractiveVisuals. The visual that owns the
            // dragged point is added here so its points are reset on Disable, even though its own
            // points may have been excluded from the targets.
            if (ActiveInteractivePoints.Any() && ActiveInteractivePoints.First().ParentVisual != null && !InteractiveVisuals.Contains(ActiveInteractivePoints.First().ParentVisual))
            {
                // If the first active interactive point has a parent and its not contained inside the collection already, add it.
                InteractiveVisuals = InteractiveVisuals.Concat(new[] { (EntityVisual)ActiveInteractivePoints.First().ParentVisual }).ToList().AsReadOnly();
            }

            switch (mode)
            {
                case CursorPointMode _:
                    Canvas.BeginBitmapRendering();
                    Canvas.EnableContinuousRendering(true);
                    if (IsIdle)
                    {
                        CurrentState = new SnapCursor(this);
                    }

                    break;
                case InteractivePointMode _:
                case InteractivePointWithScalingMode _:
                    Canvas.BeginBitmapRendering();
                    break;
                case InteractivePointWithEntityMode _:
                    // Do nothing
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, "Mode type: " + mode.GetType().Name);
            }

            BuildCursorPointPreviews();

            if (EditingSource.SettingsSource.PatternEditorSettings.IsShowingSnapPointDetectionRadius)
            {
                Editor.DetectionAreaMarquee.ChangeSize(EditingSource.SettingsSource.PatternEditorSettings.SnapPointDetectionRadius, EditingSource.SettingsSource.PatternEditorSettings.SnapPointDetectionRadius);
                Editor.DetectionAreaMarquee.Show();
            }

            // Mode is assigned only after every collection and preview is built. Snap returns at
            // once while Mode is null, and Disable does nothing then, so a failure above leaves
            // the controller seen as disabled.
            Mode = mode;
            Snap(InputEventManager.TrackedPoint);
        }

        /// <summary>
        /// Attempts to remove the current <see cref="SnapController"/> instance <see cref="Mode"/> interactive points from the rendering pipeline.
        /// </summary>
        private void RemoveGeneratedSnapPointsFromCanvas()
        {
            if (InteractivePoints == null || InteractivePoints.Count == 0)
            {
                return;
            }

            // Only generated snap points, which have no parent visual, were added to the canvas by
            // this controller. They are removed here. Points owned by visuals stay.
            var generatedRenderDescriptions = InteractivePoints.OfType<SnapPoint>().Where(p => p.ParentVisual == null).Select(p => p.RenderDescription).ToList();
            if (!generatedRenderDescriptions.Any())
            {
                return;
            }

            Canvas.RemoveRenderDescriptions(generatedRenderDescriptions, true);
        }

        /// <summary>
        /// Resets the <see cref="InteractivePoint"/> for a <see cref="GeometryPointType"/>.
        /// </summary>
        /// <param name="visual">The <see cref="EntityVisual"/> instance to reset the <paramref name="interactivePoint"/> from.</param>
        /// <param name="interactivePoint">The <see cref="IInteractivePoint"/> to reset the value of. This value wont be reset if this instance is found inside <see cref="InteractivePoints"/>.</param>
        /// <param name="renderDescription">The <see cref="RenderDescription"/> instance for <paramref name="interactivePoint"/>.</param>
        private static void ResetInteractivePointVisibility(EntityVisual visual, IInteractivePoint interactivePoint, RenderDescription renderDescription)
        {
            switch (interactivePoint)
            {
                case GeometryPoint _:
                case NotchPoint _:
                    // Geometry and notch points return to being visible only if their visual is
                    // selected. Generated snap points are always hidden again.
                    renderDescription.IsVisible = visual.IsSelected;
                    return;
                case SnapPoint _:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(interactivePoint));
            }

            renderDescription.IsVisible = false;
        }

        /// <summary>
        /// Attempts to resets the <see cref="GeometryPoint.IsVisible"/> of the value returned by <see cref="EntityVisual.GetGeometryPoint"/>.
        /// </summary>
        /// <param name="visual">The <see cref="EntityVisual"/> to inquire from.</param>
        /// <param name="interactivePoint">The <see cref="IInteractivePoint"/> instance to exclude from the check.</param>
        /// <param name="pointType">The <see cref="GeometryPointType"/> to get from the <see cref="EntityVisual.GetGeometryPoint"/> method.</param>
        /// <returns>The <see cref="GeometryPoint"/> instance returned from the <see cref="EntityVisual.GetGeometryPoint"/> method, null if the value could not be obtained.</returns>
        private static GeometryPoint ResetGeometryPointVisibility(EntityVisual visual, IInteractivePoint interactivePoint, GeometryPointType pointType)
        {
            var start = visual.GetGeometryPoint(pointType);
            // The active point being dragged is left alone, and null means that nothing was reset.
            if (start == null || ReferenceEquals(start, interactivePoint))
            {
                return null;
            }

            foreach (var renderDescription in start.RenderDescriptions)
            {
                ResetInteractivePointVisibility(visual, start, renderDescription);
            }

            return start;
        }

        /// <summary>
        /// Resets the state of the <see cref="EntityVisual"/> instances after <see cref="InteractiveVisuals"/> <see cref="SnapController"/>.
        /// </summary>
        private void ResetInteractiveVisuals(bool isRemovingFlags, IEnumerable<RenderDescription> excludedRenderDescriptions)
        {
            if (InteractiveVisuals == null)
            {
                return;
            }

            List<RenderDescription> acceptedRenderDescriptions = new List<RenderDescription>();
            foreach (var visual in InteractiveVisuals)
            {
                // Visuals that are being scaled reset only their start and end points plus their
                // snap points, instead of every interactive point.
                if (CurrentState is SnapGeometryPointsWithScaling stateWithScaling)
                {
                    if (stateWithScaling.GeometryPoints.Select(p => p.ParentVisual).Distinct().Contains(visual))
                    {
                        foreach (var activeInteractivePoint in ActiveInteractivePoints)
                        {
                            var start = ResetGeometryPointVisibility(visual, activeInteractivePoint, GeometryPointType.Start);
                            if (start != null)
                            {
                                acceptedRenderDescriptions.AddRange(start.RenderDescriptions);
                            }

                            var end = ResetGeometryPointVisibility(visual, activeInteractivePoint, GeometryPointType.End);
                            if (end != null)
                            {
                                acceptedRenderDescriptions.AddRange(end.RenderDescriptions);
                            }
                        }

                        acceptedRenderDescriptions.AddRange(visual.SnapPoints.SelectMany(p => p.RenderDescriptions));
                        visual.SnapPoints.ForEach(p => p.IsVisible = false);

                        continue;
                    }
                }

                foreach (var interactivePoint in visual.AllInteractivePoints)
                {
                    // The points being dragged keep their current visibility.
                    if (ActiveInteractivePoints.Any(p => ReferenceEquals(p, interactivePoint)))
                    {
                        continue;
                    }

                    acceptedRenderDescriptions.AddRange(interactivePoint.RenderDescriptions);

                    foreach (RenderDescription renderDescription in interactivePoint.RenderDescriptions)
                    {
                        ResetInteractivePointVisibility(visual, interactivePoint, renderDescription);
                    }
                }
            }

            if (acceptedRenderDescriptions.Any() && isRemovingFlags)
            {
                // The excluded render descriptions keep their flags. This is used when they must
                // stay snappable after the session.
                Canvas.RemoveFlaggedRenderDescriptions(excludedRenderDescriptions == null ? acceptedRenderDescriptions : acceptedRenderDescriptions.Except(excludedRenderDescriptions), RenderDescriptionFlags.NormalRenderInBitmapRendering);
            }
        }

        /// <summary>
        /// Disable the <see cref="SnapController"/>.
        /// </summary>
        /// <param name="isRemovingFlags">True if removing the flags that identify which <see cref="RenderDescription"/> instances left behind should be removed; otherwise, false.</param>
        /// <param name="excludedRenderDescriptions">A collection of <see cref="RenderDescription"/> instances to exclude from looping through. This parameter is ignored if <paramref name="isRemovingFlags"/> is false true.</param>
        /// <returns>True if the the <see cref="Mode"/> was disabled; otherwise, false.</returns>
        public bool Disable(bool isRemovingFlags = true, IEnumerable<RenderDescription> excludedRenderDescriptions = null)
        {
            if (Mode == null)
            {
                return false;
            }

            // The previews are removed first. BuildCursorPointPreviews recreates them on the next
            // Enable, so nothing stale stays on the canvas between sessions.
            ClearCursorPointPreviews();

            if (Mode is CursorPointMode)
            {
                Canvas.EnableContinuousRendering(false);
            }

            // A custom mode never added generated snap points or flagged render descriptions, so
            // there is nothing of that kind to undo.
            if (!(Mode is CustomInteractivePointsMode))
            {
                RemoveGeneratedSnapPointsFromCanvas();
                ResetInteractiveVisuals(isRemovingFlags, excludedRenderDescriptions);
            }

            Canvas.EndBitmapRendering();

            if (Mode is CursorPointMode && CurrentState is SnapCursor)
            {
                Idle();
            }

            // These are cleared before Mode is nulled. Any Snap or FindClosestInteractivePoint
            // call made in between then sees no targets.
            InteractivePoints = null;
            InteractiveVisuals = null;
            TargetInteractivePoint = null;
            // Setting this property also hides the preview render descriptions. They are already
            // removed at this point, and the null checks in HideAllCursorPointPreviews cover that.
            IsCursorPointPreviewVisible = true;

            if (EditingSource.SettingsSource.PatternEditorSettings.IsShowingSnapPointDetectionRadius)
            {
                Editor.DetectionAreaMarquee.Hide();
            }

            SetCursorTip(null);
            Mode = null;

            return true;
        }

        /// <summary>
        /// Resets the <see cref="SnapController"/> by disabling the current <see cref="SnapControllerMode"/> and re enabling it.
        /// </summary>
        /// <returns>True if the reset could be performed, otherwise false.</returns>
        public bool Reset()
        {
            // The state and mode are captured before Disable, because Disable sets Mode to null
            // and may switch the state to idle.
            var tempState = CurrentState;
            var currentMode = Mode;
            if (!Disable())
            {
                return false;
            }

            // Disable drops the SnapCursor state for a cursor mode. It is restored here so that
            // the deferred Enable does not have to make a new state from an idle one.
            if (currentMode is CursorPointMode && tempState is SnapCursor && !(CurrentState is SnapCursor))
            {
                CurrentState = new SnapCursor(this);
            }

            // Re-enabling is queued on the dispatcher instead of run inline. The Mode check skips
            // it if something else enabled a mode in the meantime.
            Canvas.QueueDispatch(
                () =>
                    {
                        // Another Enable may have run before this queued call, and that mode must
                        // not be replaced.
                        if (Mode == null)
                        {
                            Enable(currentMode);
                        }
                    });

            return true;
        }

        /// <summary>
        /// Queries the <see cref="InteractivePoints"/> instances and attempts to get the <see cref="IInteractivePoint"/> instance that is closest to the provided parameter.
        /// </summary>
        /// <param name="point">The current <see cref="Point"/> to find the closest interactive point to.</param>
        /// <returns>An instance of the <see cref="IInteractivePoint"/> instance that exists inside the snap distance, null if a point can not be found.</returns>
        public IInteractivePoint FindClosestInteractivePoint(Point point)
        {
            if (InteractivePoints == null || InteractivePoints.Count == 0)
            {
                return null;
            }

            IInteractivePoint closestPoint = null;
            double closestPointDistance = double.PositiveInfinity;

            foreach (IInteractivePoint interactivePoint in InteractivePoints)
            {
                var displacementFromPoint = point - Canvas.Viewer.GetViewPoint(interactivePoint.Position.ToVector2()).ToPoint();

                // Points outside the detection radius are hidden only when the mode asks for it.
                // Guides are never hidden here, but they are still skipped as candidates.
                if (displacementFromPoint.Length > Editor.EditingSource.SettingsSource.PatternEditorSettings.SnapPointDetectionRadius && Mode.Flags.HasFlag(SnapControllerFlags.HideInteractivePointsOutsideShowDistance))
                {
                    if (!(interactivePoint is GuideVisual))
                    {
                        interactivePoint.IsVisible = false;
                    }

                    continue;
                }

                interactivePoint.IsVisible = true;

                // Check if the user should ignore the snapping tolerance (if so, remove the tolerance check from the functionality)

                // If the interactive point is with distance from the window for snapping, and its in a relatively fair distance
                // attempt to see if its the closer most.
                if (displacementFromPoint.Length <= Editor.EditingSource.SettingsSource.PatternEditorSettings.SnapDistance || Mode.Flags.HasFlag(SnapControllerFlags.IgnoreSnappingDistanceToleranceCheck))
                {
                    // A strict less-than keeps the first point found when two are at the same
                    // distance, so iteration order settles ties.
                    if (!(displacementFromPoint.Length < closestPointDistance))
                    {
                        continue;
                    }

                    closestPoint = interactivePoint;

                    closestPointDistance = displacementFromPoint.Length;
                }
            }

            return closestPoint;
        }

        /// <summary>
        /// Gets the collective <see cref="ContinuousEntity"/> instances thats closest the the given <see cref="Point2d"/> instance.
        /// </summary>
        /// <param name="editor">The current instance of the <see cref="IEditor"/> interface.</param>
        /// <param name="point">The <see cref="Point2d"/> in canvas space to get the closest point from.</param>
        /// <returns>A <see cref="ContinuousEntity"/> instance in the <see cref="IEditor.Guides"/> that corresponds to the closest entity. Null if no guides are found.</returns>
        private static ContinuousEntity GetClosestGuideEntity(IEditor editor, Point2d point)
        {
            // This is the same conversion from pixels to canvas units as in the grid check. Guides
            // farther than this are never returned.
            var detectionRadius = editor.EditingSource.SettingsSource.PatternEditorSettings.SnapDistance / editor.Canvas.Viewer.ScaleFactor;
            var closestEntityDistance = double.MaxValue;
            ContinuousEntity closestEntity = null;

            foreach (var guide in editor.Guides)
            {
                foreach (var entity in guide.GenerateEntities())
                {
                    // Get either the distance between  the line or circle to the entity
                    var distance = (entity as LineEntity)?.Geometry.DistanceTo(point) ?? (entity as CircleEntity)?.Geometry.DistanceTo(point);

                    // If the generated entity can generate a distance, and that distance is closer to the point than the current stored one (and is closer than the threshold)
                    if (!distance.HasValue || distance.Value > detectionRadius || distance.Value >= closestEntityDistance)
                    {
                        continue;
                    }

                    closestEntity = entity;

                    closestEntityDistance = distance.Value;
                }
            }

            return closestEntity;
        }

        /// <summary>
        /// Finds the <see cref="Point2d"/> that is closest to the <see cref="SnapController"/> instance for a given <see cref="IEditor"/> instance and a given <see cref="Point"/> instance.
        /// </summary>
        /// <param name="editor">The current <see cref="IEditor"/> instance.</param>
        /// <param name="viewPoint">The <see cref="Point"/> in View space to use to find the closest interactive point to. The value will be converted to canvas space before it is queried.</param>
        /// <returns>The <see cref="Point2d"/> that is represented in the <see cref="Editor"/>'s <see cref="IGuideVisualContainer"/>. Null if number is found.</returns>
        public static Point2d? FindClosestGuidePoint(IEditor editor, Point viewPoint)
        {
            // Get the point in canvas space.
            var point = editor.Canvas.Viewer.GetCanvasPoint(viewPoint.ToVector2()).ToPoint2d();

            // Get the closest entity to the point.
            var closestEntity = GetClosestGuideEntity(editor, point);

            // If an entity was found, return the closest point on the entity.
            return closestEntity?.ClosestCurvePoint(point);
        }

        /// <summary>
        /// Gets the target <see cref="IInteractivePoint"/> or the raw value.
        /// </summary>
        /// <param name="point">The current <see cref="Point"/> in screen space to find the closest interactive point to.</param>
        /// <returns>A tuple indicating a <see cref="IInteractivePoint"/> instance or position.</returns>
        private (IInteractivePoint interactivePoint, Point2d position) GetTargetPointOrPosition(Point point)
        {
            var interactivePoint = FindClosestInteractivePoint(point);

            if (interactivePoint != null)
            {
                // The grid snap point is built at the origin when grid snapping is off. A target
                // exactly at the origin is therefore turned into a GridPoint while grid snapping
                // is on.
                if (interactivePoint.Position == Point2d.Zero && Editor.IsSnappingToGrid && Editor.Canvas.GridProperties != null)
                {
                    return (new GridPoint(Point2d.Zero), Point2d.Zero);
                }

                // Some points are drawn offset in view pixels. The offset is turned into canvas
                // units so that the snapped position matches the drawn marker.
                if (!interactivePoint.ViewSpaceDisplacement.IsZero)
                {
                    var canvasDisplacement = Canvas.Viewer.GetCanvasVector(interactivePoint.ViewSpaceDisplacement).ToPoint2d();
                    return (interactivePoint, interactivePoint.Position + canvasDisplacement);
                }

                return (interactivePoint, interactivePoint.Position);
            }

            // The order of precedence is interactive points first, then guide lines, then the
            // grid, and last the raw cursor position.
            if (EditingSource.SettingsSource.PatternEditorSettings.IsAllowingSnappingToGuideLines)
            {
                var guidePoint = FindClosestGuidePoint(Editor, point);
                if (guidePoint != null)
                {
                    return (new GuidePoint(guidePoint.Value), guidePoint.Value);
                }
            }

            if (Editor.IsSnappingToGrid && Editor.Canvas.GridProperties != null && Editor.Canvas.GridProperties.IsFinishedBuilding)
            {
                var positionedPoint = Editor.Canvas.Viewer.GetCanvasPoint(point.ToVector2()).ToPoint2d();
                var closestGridPoint = Editor.Canvas.GridProperties.GetClosestPoint(positionedPoint);
                // SnapDistance is in view pixels, so dividing by the scale factor gives canvas
                // units. For example, 10 pixels at a scale of 2 gives 5 canvas units.
                var detectionRadius = Editor.EditingSource.SettingsSource.PatternEditorSettings.SnapDistance / Editor.Canvas.Viewer.ScaleFactor;

                if (closestGridPoint.IsWithinCircle(positionedPoint, detectionRadius))
                {
                    return (new GridPoint(closestGridPoint), closestGridPoint);
                }
            }

            return (null, Canvas.Viewer.GetCanvasPoint(point.ToVector2()).ToPoint2d());
        }

        /// <summary>
        /// Gets the <see cref="Cursor"/> file to display that represents a <see cref="IInteractivePoint"/> instance.
        /// </summary>
        /// <param name="interactivePoint">The <see cref="IInteractivePoint"/> that represents the <see cref="GeometryPoint.PointType"/> value.</param>
        /// <returns>The strings represented by one of the snap cursors defined as members.</returns>
        private static string GetCursorFromInteractivePoint(IInteractivePoint interactivePoint)
        {
            switch (interactivePoint)
            {
                case GeometryPoint geometryPoint:
                    switch (geometryPoint.PointType)
                    {
                        case GeometryPointType.Start:
                            return SnapStartCursor;

                        case GeometryPointType.Midpoint:
                            return SnapMidCursor;

                        case GeometryPointType.End:
                            return SnapEndCursor;

                        case GeometryPointType.Center:
                            return SnapCenterCursor;

                        case GeometryPointType.Point:
                        case GeometryPointType.Handle:
                            return SnapFoundCursor;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                case SnapPoint snapPoint:
                    switch (snapPoint.Property)
                    {
                        case SnapPointProperty p when p.Equals(SnapPointProperty.Center):
                            return SnapCenterCursor;

                        case SnapPointProperty p when p.Equals(SnapPointProperty.Midpoint):
                            return SnapMidCursor;

                        case SnapPointProperty p when p.Equals(SnapPointProperty.Point):
                            return SnapFoundCursor;

                        case SnapPointProperty p when p.Equals(SnapPointProperty.Guide):
                            return SnapGuideCursor;

                        case SnapPointProperty p when p.Equals(SnapPointProperty.Intersection):
                            return SnapIntersectionCursor;

                        case SnapPointProperty p when p.Equals(SnapPointProperty.Perpendicular):
                            return SnapPerpendicularCursor;

                        case SnapPointProperty p when p.Equals(SnapPointProperty.Tangent):
                            return SnapTangentCursor;
                    }

                    break;
                case GuideVisual guide:
                    if (guide.Property is GuideVisualProperty)
                    {
                        return SnapGuideCursor;
                    }

                    break;
            }

            return SnapFoundCursor;
        }

        /// <summary>
        /// Updates the cursor point previews according to the current <see cref="TargetInteractivePoint"/> instance.
        /// </summary>
        private void UpdateCursorPointPreviews()
        {
            HideAllCursorPointPreviews();

            if (TargetInteractivePoint == null || !_isCursorPointPreviewVisible)
            {
                return;
            }

            // The lookup is by the point's runtime type first. If that finds nothing, the element
            // type of its first render description is used below.
            if (_cursorPointMappings.TryGetValue(TargetInteractivePoint.GetType(), out var renderDescriptions))
            {
                var geometryPoint = TargetInteractivePoint as GeometryPoint;
                if (geometryPoint != null)
                {
                    if (geometryPoint.PointType == GeometryPointType.Center)
                    {
                        // A centre target, or a centre point being dragged, always uses the larger
                        // centre previews.
                        renderDescriptions = new[] { _cursorPoint3RenderDescription, _cursorPoint4RenderDescription };
                    }
                }

                if (ActiveInteractivePoints.Count > 0)
                {
                    if (ActiveInteractivePoints[0] is GeometryPoint activeGeometryPoint)
                    {
                        if (activeGeometryPoint.PointType == GeometryPointType.Center)
                        {
                            renderDescriptions = new[] { _cursorPoint3RenderDescription, _cursorPoint4RenderDescription };
                        }
                    }
                }

                foreach (var description in renderDescriptions)
                {
                    if (!(description.Element is ShapeElement element))
                    {
                        continue;
                    }

                    element.Transform = Matrix3x2.Translation(TargetInteractivePoint.Position.ToVector2());

                    if (geometryPoint != null)
                    {
                        // The view-space offset is added, so the preview lines up with the offset
                        // marker.
                        element.Transform *= Matrix3x2.Translation(Canvas.Viewer.GetCanvasVector(geometryPoint.ViewSpaceDisplacement));
                    }

                    if (!description.IsVisible)
                    {
                        description.IsVisible = true;
                    }
                }

                return;
            }

            if (TargetInteractivePoint.RenderDescriptions == null || !TargetInteractivePoint.RenderDescriptions.Any())
            {
                return;
            }

            var type = TargetInteractivePoint.RenderDescriptions.First().Element.GetType();
            if (!_cursorPointMappings.TryGetValue(type, out var fallbackDescriptions))
            {
                return;
            }

            foreach (var description in fallbackDescriptions)
            {
                if (!(description.Element is ShapeElement element))
                {
                    continue;
                }

                element.Transform = Matrix3x2.Translation(TargetInteractivePoint.Position.ToVector2());

                if (!description.IsVisible)
                {
                    description.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Snaps to the closest target for the given point and updates the previews and the cursor.
        /// </summary>
        /// <param name="point">The <see cref="Point"/> in screen space to find the closest interactive point to.</param>
        public void Snap(Point point)
        {
            if (Mode == null)
            {
                return;
            }

            (TargetInteractivePoint, TargetCanvasPosition) = GetTargetPointOrPosition(point);

            switch (Mode)
            {
                case CursorPointMode _:
                    break;
                case CustomInteractivePointsMode _:
                    {
                        var geometryPoints = ActiveInteractivePoints.OfType<GeometryPoint>().ToList().AsReadOnly();
                        if (!geometryPoints.Any())
                        {
                            break;
                        }

                        // Custom mode always moves the active geometry points to the target
                        // position.
                        Actions.DragGeometryPoints.SetGeometryPointPosition(geometryPoints, TargetCanvasPosition.ToVector2());

                        break;
                    }

                case InteractivePointMode interactivePointMode:
                {
                    // This interactive point mode can snap without moving the points.
                    if (!interactivePointMode.UpdateInteractivePoints)
                    {
                        break;
                    }

                    var geometryPoints = ActiveInteractivePoints.OfType<GeometryPoint>().ToList().AsReadOnly();
                    if (!geometryPoints.Any())
                    {
                        break;
                    }

                    Actions.DragGeometryPoints.SetGeometryPointPosition(geometryPoints, TargetCanvasPosition.ToVector2());

                    break;
                }

                case InteractivePointWithEntityMode _:
                    break;

                case InteractivePointWithScalingMode _:
                {
                    // Scaling is applied only while the scaling snap state is active. In other
                    // states the points stay where they are.
                    if (!(CurrentState is SnapGeometryPointsWithScaling stateWithScaling))
                    {
                        break;
                    }

                    Actions.DragGeometryPointsWithScaling.ContinueDraggingGeometryPoints(Canvas, EditingSource.ToolMap, stateWithScaling.GeometryPoints, TargetCanvasPosition);
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException();
            }

            UpdateCursorPointPreviews();
            SetCursor(TargetInteractivePoint != null ? GetCursorFromInteractivePoint(TargetInteractivePoint) : SnapSearchCursor);
            SetCursorTip(TargetInteractivePoint);
        }

        /// <summary>
        /// Gets the <see cref="Entity"/> whose interactive point lies at the <see cref="TargetCanvasPosition"/>.
        /// </summary>
        /// <returns>The <see cref="Entity"/> of the first interactive point with a parent visual at the <see cref="TargetCanvasPosition"/>, null if none is found.</returns>
        public Entity GetEntityAtTargetCanvasPosition()
        {
            // The almost-zero radius means in practice an exact position match. A generated snap
            // point without a parent visual never matches.
            return InteractivePoints
                  .Where(p => p.ParentVisual != null)
                  .FirstOrDefault(p => p.Position.IsWithinCircle(TargetCanvasPosition, 0.000000000001))?.ParentVisual.Entity;
        }
    }
}
