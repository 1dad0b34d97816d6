/*
 * Places points along selected continuous entities at a distance or percentage of their arc
 * length. It can place one point per datum end, or repeat points along the entity. Preview draws
 * semi-transparent ellipse handles on each selected visual. Accept rebuilds those handles and
 * reads their positions back. For lines, polylines, splines and beziers it swaps in a replacement
 * entity with the points inserted into its geometry; for arcs, circles and ellipses it adds
 * separate point entities. Distance and Percentage are kept in step through TotalLength, and the
 * tool settings are loaded in the constructor and written back in Cleanup.
 */
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Entities;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.GeometryBuilders.Curves;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Behaviors;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight.CommandWpf;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Editing.Points.PointAtDistance
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public sealed class Tool : ContentTool
    {
        /// <summary>
        /// Created on first access of View and reused afterwards, with this tool as its data
        /// context.
        /// </summary>
        private ToolPanelView _view;
        /// <summary>
        /// Absolute distance along the arc length, in the same units as GetArcLength; only
        /// meaningful for a single selection.
        /// </summary>
        private double _distance;
        /// <summary>
        /// Percentage on a 0–100 scale; only values strictly between 0 and 100 are valid.
        /// </summary>
        private double _percentage;
        /// <summary>
        /// Which end the distance is measured from: Start, End or StartAndEnd.
        /// </summary>
        private DatumPoint _datumPoint;
        /// <summary>
        /// When set, points repeat every distance step instead of being placed once per datum.
        /// </summary>
        private bool _isRepeating;

        private RelayCommand _showPreviewCommand;
        private RelayCommand _hidePreviewCommand;

        /// <summary>
        /// Registers the selection behaviours, restores the last percentage, datum and repeat flag
        /// from the tool settings, then derives the distance. RecalculateDistance must come last
        /// because it needs the restored percentage.
        /// </summary>
        public Tool(IToolHost host, Inputs.Branch branch)
            : base(host, branch)
        {
            var visualInstance = new VisualInstance(host.StickyInterval);
            var handleInstance = new HandleInstance(host.StickyInterval);

            InitializeBehavior(new Select(host, visualInstance, handleInstance));
            InitializeBehavior(new SelectAll(host));
            InitializeBehavior(new Multiselect(host, visualInstance));
            InitializeBehavior(new SelectLinked(host, visualInstance));
            InitializeBehavior(new MarqueeSelect(host, visualInstance, handleInstance));
            InitializeBehavior(new DeselectAll(host));
            InitializeBehavior(new Remove(host));

            // With no settings the fields keep their defaults, so the percentage is 0 (invalid)
            // and the distance becomes 0.
            var settings = host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                _percentage = settings.DistancePercent;
                _datumPoint = settings.Side;
                _isRepeating = settings.Repeat;
            }

            RecalculateDistance();
        }

        public override string Name { get { return Resources.PointAtDistanceTool; } }

        public override string Description { get { return Resources.PointAtDistanceToolDescription; } }

        public override object View
        {
            get
            {
                return _view ?? (_view = new ToolPanelView
                {
                    DataContext = this
                });
            }
        }

        public override string ImageName
        {
            get { return "PointAtDistance"; }
        }

        /// <summary>
        /// Writes back only the settings whose update flag is set. The percentage is stored only
        /// when it lies strictly between 0 and 100, so an out-of-range entry is not persisted. Save
        /// runs whenever settings exist, even if no flag was set.
        /// </summary>
        public override void Cleanup()
        {
            var settings = Host.EditingSource.SettingsSource.PatternEditorSettings.GetSettings<ToolSettings>();
            if (settings != null)
            {
                if (settings.DistancePercentUpdate && IsValidPercentage)
                {
                    settings.DistancePercent = _percentage;
                }
                if (settings.SideUpdate)
                {
                    settings.Side = _datumPoint;
                }
                if (settings.RepeatUpdate)
                {
                    settings.Repeat = _isRepeating;
                }
                Host.EditingSource.SettingsSource.Save();
            }

            base.Cleanup();
        }

        /// <summary>
        /// Derives the distance from the percentage. For example, a TotalLength of 200 at 25% gives
        /// 200 × 0.25 = 50; an invalid percentage gives 0.
        /// </summary>
        private void RecalculateDistance()
        {
            Set(() => Distance, ref _distance, IsValidPercentage ? TotalLength * Fractional : 0);
        }

        /// <summary>
        /// Preview points belong to the previous selection, so they are removed first. TotalLength
        /// and IsDistanceEnabled are computed from the selection, so their change is raised by
        /// hand.
        /// </summary>
        protected override void OnSelectionChanged(object sender, EventArgs e)
        {
            ClearPreview();

            RecalculateDistance();

            RaisePropertyChanged(() => TotalLength);
            RaisePropertyChanged(() => IsDistanceEnabled);
        }

        /// <summary>
        /// Removes every PreviewHandle from every interactable visual, not just the selected ones,
        /// so handles left on a deselected visual also go.
        /// </summary>
        protected override void ClearPreview()
        {
            base.ClearPreview();

            // remove preview points
            foreach (var v in Host.Visuals.Interactable)
            {
                // ToList copies the matches because the loop removes from the same Handles
                // collection. The shape must also leave the canvas, or the ellipse would stay
                // visible after the handle is gone.
                foreach (var h in v.Handles.Where(PreviewHandle.Is).ToList())
                {
                    v.Handles.Remove(h);
                    v.CanvasForHandles.Children.Remove(h.Shape);
                }
            }
        }

        private bool IsSingleSelection()
        {
            return Host.Visuals.SelectedInteractable.Count() == 1;
        }

        private bool IsMultiSelection()
        {
            return Host.Visuals.SelectedInteractable.Count() > 1;
        }

        /// <summary>
        /// The negative half-size margin shifts the ellipse so its centre, rather than its top-left
        /// corner, sits at the transformed position.
        /// </summary>
        private static Shape MakeEllipse(Point2d position, Size size)
        {
            return new Ellipse
            {
                Width = size.Width, Height = size.Height,
                Margin = new Thickness(-0.5 * size.Width, -0.5 * size.Height, 0, 0),
                Fill = Brushes.Transparent, Stroke = Brushes.Black,
                RenderTransform = CanvasManager.MakeMatrixTransform(position),
                SnapsToDevicePixels = true, Opacity = 0.5
            };
        }

        /// <summary>
        /// Adding the handle to visual.Handles is what lets ClearPreview remove it and Accept read
        /// its point back.
        /// </summary>
        private void AddPreviewPoint(EntityVisual visual, Point2d point)
        {
            var shape = MakeEllipse(point, GeometryHandle.DefaultSize);
            var handle = new PreviewHandle(visual, point, shape, GeometryHandle.DefaultSize);

            Host.CanvasManager.UpdateHandleDisplay(handle);

            visual.Handles.Add(handle);

            visual.CanvasForHandles.Children.Add(shape);
        }

        /// <summary>
        /// Steps forward from the start or backward from the end. StartAndEnd has no single
        /// direction and throws, which mirrors CanRepeat being false for that datum.
        /// </summary>
        private double GetNextRepeatPosition(double position, double distance)
        {
            switch (_datumPoint)
            {
                case DatumPoint.Start: return position + distance;
                case DatumPoint.End: return position - distance;

                default: throw new InvalidOperationException("Datum point not supported for repeating.");
            }
        }

        /// <summary>
        /// Accepts only handles that mark real points on the entity. Snapping handles, midpoints,
        /// ellipse axis handles and bezier control handles are excluded, so only these points are
        /// checked for duplicates.
        /// </summary>
        private static bool IsSupported(GeometryHandle handle)
        {
            return !(SnappingHandle.Is(handle) || handle.PointType == GeometryPointType.Middle ||
                handle.Property.Equals(EllipseHandleProperty.A) || handle.Property.Equals(EllipseHandleProperty.B) ||
                handle.Property.Equals(BezierHandleProperty.StartHandle) || handle.Property.Equals(BezierHandleProperty.EndHandle) ||
                handle.Property.Equals(BezierGroupHandleProperty.ControlPoint) || handle.Property.Equals(BezierGroupHandleProperty.StartHandle) || handle.Property.Equals(BezierGroupHandleProperty.EndHandle));
        }

        /// <summary>
        /// Places floor(totalLength / repeatDistance) points. For example, length 100 and step 30
        /// give 3 points: at 30, 60, 90 from Start, or at 70, 40, 10 from End.
        /// </summary>
        private void AddRepeatingPreviewPoints(EntityVisual visual, double totalLength, double repeatDistance)
        {
            var entity = visual.Entity as ContinuousEntity;
            if (entity == null)
            {
                return;
            }

            var repeatTimes = Math.Floor(totalLength / repeatDistance);

            var position = _datumPoint == DatumPoint.Start ? repeatDistance : totalLength - repeatDistance;

            // Snapshot taken before the loop, so new preview points are only compared with
            // existing entity points, not with each other.
            var handrails = visual.Handles.Where(IsSupported).Select(h => h.Point).ToArray();

            for (int i = 0; i < repeatTimes; i++)
            {
                var p = entity.GetPointAtDistance(position);

                // A step that lands on an existing point within 0.001 is skipped. For example,
                // length 90 and step 30 reach 90, which is the end point if it has a handle there.
                if (!handrails.Any(x => x.IsWithinCircle(p, 0.001)))
                {
                    AddPreviewPoint(visual, p);
                }

                position = GetNextRepeatPosition(position, repeatDistance);
            }
        }

        /// <summary>
        /// Multi-selection path: each entity gets its own spacing from the shared percentage, and
        /// the Distance field is ignored. At 25%, lengths 80 and 200 give steps of 20 and 50.
        /// </summary>
        private void AddRepeatingPreviewPoints()
        {
            foreach (var visual in Host.Visuals.SelectedInteractable)
            {
                var entity = visual.Entity as ContinuousEntity;
                if (entity == null)
                {
                    continue;
                }

                // ignore 0% or 100%. can have floating point issues.
                if (_percentage <= 0 || _percentage >= 100)
                {
                    continue;
                }

                var totalLength = entity.GetArcLength();

                var repeatDistance = totalLength * (_percentage / 100);   // every device should have this amount of distance

                AddRepeatingPreviewPoints(visual, totalLength, repeatDistance);
            }
        }

        /// <summary>
        /// Lazy sequence of one or two points. StartAndEnd measures from both ends. For example,
        /// length 100 and distance 30 give points at 30 and 70.
        /// </summary>
        private IEnumerable<Point2d> GetPointsFromDatum(ContinuousEntity entity, double totalLength, double distance)
        {
            switch (_datumPoint)
            {
                case DatumPoint.Start:
                    yield return entity.GetPointAtDistance(distance);
                    break;
                case DatumPoint.End:
                    yield return entity.GetPointAtDistance(totalLength - distance);
                    break;
                case DatumPoint.StartAndEnd:
                    // When both positions nearly coincide (within 0.01, e.g. distance 50 on length
                    // 100), only one point is produced so no duplicate is added.
                    if (Math.Abs(distance - (totalLength - distance)) < 0.01)
                    {
                        yield return entity.GetPointAtDistance(distance);
                    }
                    else
                    {
                        yield return entity.GetPointAtDistance(distance);
                        yield return entity.GetPointAtDistance(totalLength - distance);
                    }
                    break;
            }
        }

        /// <summary>
        /// Single placement per datum; unlike the repeating path, there is no check against
        /// existing entity points.
        /// </summary>
        private void AddPreviewPoints(EntityVisual visual, double totalLength, double distance)
        {
            var entity = visual.Entity as ContinuousEntity;
            if (entity == null)
            {
                return;
            }

            foreach (var point in GetPointsFromDatum(entity, totalLength, distance))
            {
                AddPreviewPoint(visual, point);
            }
        }

        /// <summary>
        /// Same per-entity percentage rule as the repeating multi-selection path, with one or two
        /// points per entity.
        /// </summary>
        private void AddPreviewPoints()
        {
            foreach (var visual in Host.Visuals.SelectedInteractable)
            {
                var entity = visual.Entity as ContinuousEntity;
                if (entity == null)
                {
                    continue;
                }

                // ignore 0% or 100%. can have floating point issues.
                if (_percentage <= 0 || _percentage >= 100)
                {
                    continue;
                }

                var totalLength = entity.GetArcLength();

                var distance = totalLength * (_percentage / 100);

                AddPreviewPoints(visual, totalLength, distance);
            }
        }

        /// <summary>
        /// A single selection uses the stored distance, which the user may have typed directly. A
        /// multi-selection uses the percentage applied to each entity's own length.
        /// </summary>
        protected override void Preview()
        {
            base.Preview();

            if (!IsValidPercentage)
            {
                return;
            }

            if (IsSingleSelection())
            {
                // TotalLength counts only continuous entities, so a single non-continuous
                // selection ends here with no preview.
                if (Math.Abs(TotalLength) < double.Epsilon)
                {
                    return;
                }

                if (!IsValidDistance)
                {
                    return;
                }

                var visual = Host.Visuals.SelectedInteractable.First();

                var totalLength = TotalLength;
                var distance = _distance;

                if (_isRepeating)
                {
                    AddRepeatingPreviewPoints(visual, totalLength, distance);
                }
                else
                {
                    AddPreviewPoints(visual, totalLength, distance);
                }
            }
            else if (IsMultiSelection())
            {
                if (_isRepeating)
                {
                    AddRepeatingPreviewPoints();
                }
                else
                {
                    AddPreviewPoints();
                }
            }
        }

        // Get polyline

        private static Poly2d GetPoly(LineEntity entity)
        {
            // A line becomes a two-point polyline, so inserting a point turns it into a polyline
            // with more vertices.
            return new Poly2d(new[] { entity.A, entity.B });
        }

        private static Poly2d GetPoly(PolyEntity entity)
        {
            return entity.Geometry;
        }

        private static Poly2d GetPoly(SplineEntity entity)
        {
            // Spline and bezier overloads build the polyline from the control points, passing
            // false as the second argument.
            return new Poly2d(entity.ControlPoints, false);
        }

        private static Poly2d GetPoly(BezierEntity entity)
        {
            return new Poly2d(entity.ControlPoints, false);
        }

        private static Poly2d GetPoly(BezierGroupEntity entity)
        {
            return new Poly2d(entity.ControlPoints, false);
        }

        /// <summary>
        /// Tries each supported type in turn and falls through the ?? chain when As yields null.
        /// Conic entities match none of these and are handled separately in Accept.
        /// </summary>
        private static Poly2d GetPoly(Entity entity)
        {
            return entity.As<LineEntity, Poly2d>(GetPoly) ??
                entity.As<PolyEntity, Poly2d>(GetPoly) ??
                entity.As<SplineEntity, Poly2d>(GetPoly) ??
                entity.As<BezierEntity, Poly2d>(GetPoly) ??
                entity.As<BezierGroupEntity, Poly2d>(GetPoly);
        }

        // Get PolyEntity

        private static Entity GetReplacementEntity(LineEntity entity, Poly2d poly)
        {
            return new PolyEntity(
                entity.Layer,
                entity.SecondaryLayers,
                poly,
                entity.Seam,
                entity.DynamicEntities
            );
        }

        private static Entity GetReplacementEntity(PolyEntity entity, Poly2d poly)
        {
            return new PolyEntity(
                entity.Layer,
                entity.SecondaryLayers,
                poly,
                entity.Seam,
                entity.DynamicEntities
            );
        }

        /// <summary>
        /// The inserted points become the new spline control points; the closed flag is carried
        /// over.
        /// </summary>
        private static Entity GetReplacementEntity(SplineEntity entity, IEnumerable<Point2d> poly)
        {
            return new SplineEntity(
                entity.Layer,
                entity.SecondaryLayers,
                poly,
                entity.IsClosed,
                entity.Seam,
                entity.DynamicEntities
            );
        }

        /// <summary>
        /// A single bezier is rebuilt as a BezierGroupEntity: the bezier geometry is wrapped in a
        /// BezierGroup2d and the points are passed to WithClosestCurvePoints.
        /// </summary>
        private static Entity GetReplacementEntity(BezierEntity entity, IEnumerable<Point2d> poly)
        {
            var bezier = new BezierGroup2d(entity.Geometry).WithClosestCurvePoints(poly);
            return new BezierGroupEntity(
                entity.Layer,
                entity.SecondaryLayers,
                bezier,
                entity.Seam,
                entity.DynamicEntities
            );
        }

        private static Entity GetReplacementEntity(BezierGroupEntity entity, IEnumerable<Point2d> poly)
        {
            var bezierGroup = entity.Geometry.WithClosestCurvePoints(poly);

            return entity.WithGeometry(bezierGroup);
        }

        /// <summary>
        /// Factory given to PatternManager.Replace; state is the PolySource built in Accept. It
        /// dispatches on the entity type the same way GetPoly(Entity) does.
        /// </summary>
        private static Entity GetReplacementEntity(object state)
        {
            var source = (PolySource)state;

            var entity = source.Visual.Entity;
            return
                entity.As<LineEntity, Entity>(e => GetReplacementEntity(e, source.Poly)) ??
                entity.As<PolyEntity, Entity>(e => GetReplacementEntity(e, source.Poly)) ??
                entity.As<SplineEntity, Entity>(e => GetReplacementEntity(e, source.Poly)) ??
                entity.As<BezierEntity, Entity>(e => GetReplacementEntity(e, source.Poly)) ??
                entity.As<BezierGroupEntity, Entity>(e => GetReplacementEntity(e, source.Poly));
        }

        /// <summary>
        /// Bezier points are passed on as-is, not inserted into a control polyline; see
        /// GetPoly(EntityVisual, IEnumerable&lt;Point2d&gt;).
        /// </summary>
        private static bool IsBezier(EntityVisual visual)
        {
            return visual.Entity is BezierEntity || visual.Entity is BezierGroupEntity;
        }

        /// <summary>
        /// Arcs, circles and ellipses get separate point entities instead of a replacement entity.
        /// </summary>
        private static bool IsConic(EntityVisual visual)
        {
            var entity = visual.Entity;
            return entity is ArcEntity || entity is CircleEntity || entity is EllipseEntity;
        }

        /// <summary>
        /// Factory given to PatternManager.Add. It builds a point entity at the source point on the
        /// chosen layer, keeping the source entity's secondary layers.
        /// </summary>
        private static Entity MakePointEntity(object state)
        {
            var source = (PointSource)state;
            return new PointEntity(source.Layer, source.Visual.Entity.SecondaryLayers, source.Point, 0, new NonnegativeDouble(1, 1e-5));
        }

        /// <summary>
        /// Callback that adds the entity created by MakePointEntity to the host's visuals.
        /// </summary>
        private void AddPointToHost(object state, Entity entity)
        {
            Host.AddVisual(entity, true, true);
        }

        /// <summary>
        /// When repeating on a conic, the conic's own start and end (arc) or start (circle,
        /// ellipse) are added as points too. The cast assumes a continuous entity, and any
        /// non-conic type throws.
        /// </summary>
        private static IEnumerable<PointSource> GetRepeatingConicPointSources(EntityVisual visual, Layer layer, IEnumerable<Point2d> points)
        {
            var entity = (ContinuousEntity)visual.Entity;
            if (entity is ArcEntity)
            {
                return points.Concat(new[] { entity.Start, entity.End }).Select(p => new PointSource(visual, layer, p));
            }
            if (entity is CircleEntity)
            {
                return points.Concat(new[] { entity.Start }).Select(p => new PointSource(visual, layer, p));
            }
            if (entity is EllipseEntity)
            {
                return points.Concat(new[] { entity.Start }).Select(p => new PointSource(visual, layer, p));
            }
            throw new InvalidOperationException("Entity is not a conic type.");
        }

        /// <summary>
        /// The point layer is the editing source's reference layer whether or not the entity's
        /// layer is in the tool map, and whatever its process type is.
        /// </summary>
        private Layer GetPointEntityLayer(Layer layer)
        {
            if (!Host.EditingSource.ToolMap.ContainsKey(layer))
            {
                return Host.EditingSource.ReferenceLayer;
            }

            switch (Host.EditingSource.ToolMap[layer].ProcessType)
            {
                case ProcessType.Mark:
                    return Host.EditingSource.ReferenceLayer;

                default:
                    return Host.EditingSource.ReferenceLayer;
            }
        }

        /// <summary>
        /// Each point is added through PatternManager.Add with MakePointEntity as the factory and
        /// AddPointToHost as the callback.
        /// </summary>
        private void CreatePointsForConic(EntityVisual visual, IEnumerable<Point2d> points)
        {
            var layer = GetPointEntityLayer(visual.Entity.Layer);

            foreach (var source in _isRepeating ? GetRepeatingConicPointSources(visual, layer, points) : points.Select(p => new PointSource(visual, layer, p)))
            {
                Host.PatternManager.Add(source, MakePointEntity, AddPointToHost, true);
            }
        }

        /// <summary>
        /// For non-bezier entities each point goes after the index of its closest segment. For
        /// example, [A, B] with P on AB gives segment 0, so P is inserted at 1: [A, P, B].
        /// </summary>
        private static Poly2d GetPoly(EntityVisual visual, IEnumerable<Point2d> points)
        {
            if (IsBezier(visual))
            {
                return new Poly2d(points, false);
            }

            var poly = GetPoly(visual.Entity);

            foreach (var point in points)
            {
                // insert point between line segment | arbitrary but clear user understanding
                var i = poly.ClosestSegment(point);
                // Points are inserted one at a time, so each later point is matched against
                // segments that already include the earlier insertions.
                poly.Insert(i + 1, point);
            }

            return poly;
        }

        /// <summary>
        /// The preview handles are the data that Accept uses, so the points created always match
        /// what Preview produced.
        /// </summary>
        protected override void Accept()
        {
            base.Accept();

            // recalculate the preview now becaues there is a deferred calculation call in the interaction behavior

            Preview();

            var visuals = Host.Visuals.SelectedInteractable.Where(IsContinuous).ToArray();

            // Record and Stop wrap every replacement and point addition into one undo step with
            // the tool's header.
            Host.UndoRedo.Record();

            foreach (var visual in visuals)
            {
                var points =
                    visual.Handles.Where(PreviewHandle.Is).Select(h => h.Point).ToArray();

                if (IsConic(visual))
                {
                    CreatePointsForConic(visual, points);
                }
                else
                {
                    var source = new PolySource(visual, GetPoly(visual, points));

                    // create replacement entity
                    Host.PatternManager.Replace(visual.Entity, source, GetReplacementEntity, AddToHost);
                }
            }

            Host.UndoRedo.Stop(Resources.PointAtDistanceUndoHeader);

            // Queued on the dispatcher so the selection refresh and the new preview run after the
            // replacements have been applied.
            Host.Dispatcher.BeginInvoke(new Action(Host.OnSelectedChanged));

            Host.Dispatcher.BeginInvoke(new Action(Preview));
        }

        /// <summary>
        /// A multi-selection needs only a positive total length and a valid percentage. A single
        /// selection also needs a distance inside the entity. The negated comparison also rejects a
        /// NaN length.
        /// </summary>
        protected override bool CanAccept()
        {
            if (!(TotalLength > 0))
            {
                return false;
            }

            if (!IsValidPercentage)
            {
                return false;
            }

            return Host.Visuals.SelectedInteractable.Count() != 1 || IsValidDistance;
        }

        /// <summary>
        /// Recomputed on every read as the sum of arc lengths of the selected continuous entities.
        /// With several entities the sum does not match any one entity's length.
        /// </summary>
        public double TotalLength
        {
            get
            {
                var entities = Host.Visuals.SelectedInteractable.Where(IsContinuous).Select(v => (ContinuousEntity)v.Entity).ToList();
                return entities.Count > 0 ? entities.Sum(e => e.GetArcLength()) : 0;
            }
        }

        /// <summary>
        /// Writes the percentage field directly rather than through the Percentage property, so the
        /// two setters never call each other. For example, TotalLength 200 and distance 50 give
        /// 25%.
        /// </summary>
        public double Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                Set(() => Distance, ref _distance, value);

                AcceptCommand.RaiseCanExecuteChanged();

                if (TotalLength > 0 && IsValidDistance)
                {
                    Set(() => Percentage, ref _percentage, (_distance / TotalLength) * 100);
                }
            }
        }

        /// <summary>
        /// Mirror of Distance: a valid percentage recomputes the distance field. For example, 40%
        /// of 150 gives 60.
        /// </summary>
        public double Percentage
        {
            get
            {
                return _percentage;
            }
            set
            {
                Set(() => Percentage, ref _percentage, value);

                AcceptCommand.RaiseCanExecuteChanged();

                if (TotalLength > 0 && IsValidPercentage)
                {
                    Set(() => Distance, ref _distance, TotalLength * Fractional);
                }
            }
        }

        /// <summary>
        /// Percentage as a 0–1 fraction; 25 gives 0.25.
        /// </summary>
        public double Fractional
        {
            get { return _percentage / 100; }
        }

        /// <summary>
        /// Strictly inside the entity, so neither end point itself can be chosen.
        /// </summary>
        public bool IsValidDistance
        {
            get { return _distance > 0 && _distance < TotalLength; }
        }

        public bool IsValidPercentage
        {
            get { return _percentage > 0 && _percentage < 100; }
        }

        /// <summary>
        /// Uses Selected rather than SelectedInteractable. Typing a distance is allowed only when
        /// exactly one item is selected and it is continuous.
        /// </summary>
        public bool IsDistanceEnabled
        {
            get
            {
                return Host.Visuals.Selected.Count == 1 && Host.Visuals.Selected.All(v => v.Entity is ContinuousEntity);
            }
        }

        /// <summary>
        /// Both dependent flags are raised because the datum decides CanRepeat, and the view
        /// toggles options from them.
        /// </summary>
        public DatumPoint DatumPoint
        {
            get { return _datumPoint; }
            set
            {
                Set(() => DatumPoint, ref _datumPoint, value);

                RaisePropertyChanged(() => IsDatumStartAndEndEnabled);
                RaisePropertyChanged(() => CanRepeat);
            }
        }

        /// <summary>
        /// Repeating and StartAndEnd exclude each other through this flag and CanRepeat.
        /// </summary>
        public bool IsDatumStartAndEndEnabled
        {
            get { return !_isRepeating; }
        }

        public bool CanRepeat
        {
            get { return _datumPoint != DatumPoint.StartAndEnd; }
        }

        /// <summary>
        /// Sets the field directly, so both notifications are raised even when the value does not
        /// change.
        /// </summary>
        public bool IsRepeating
        {
            get { return _isRepeating; }
            set
            {
                _isRepeating = value;

                RaisePropertyChanged(() => IsRepeating);
                RaisePropertyChanged(() => IsDatumStartAndEndEnabled);
            }
        }

        #region Commands

        /// <summary>
        /// Lazily created commands that show or hide the preview points without accepting them.
        /// </summary>
        public RelayCommand ShowPreviewCommand
        {
            get
            {
                return _showPreviewCommand ?? (_showPreviewCommand = new RelayCommand(Preview));
            }
        }

        public RelayCommand HidePreviewCommand
        {
            get
            {
                return _hidePreviewCommand ?? (_hidePreviewCommand = new RelayCommand(ClearPreview));
            }
        }

        #endregion

        /// <summary>
        /// Passes IsDistanceEnabled to the base Focus overload.
        /// </summary>
        public override void Focus()
        {
            Focus(IsDistanceEnabled);
        }
    }
}
