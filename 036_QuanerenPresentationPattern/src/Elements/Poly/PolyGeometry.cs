/*
 * Backs the polyline geometry panel, which shows one segment at a time chosen by a 1-based primary
 * point number. The segment's start, end, delta, length and angle, the closed flag and the total
 * length are exposed as bindable properties. Each edit builds a new entity from the current points
 * and passes it to the editor's ReplaceEntity with a report. Refresh takes the replacement entity
 * and re-reads every cached field through SetPropertiesFromEntity. When an edit is rejected, the
 * setter only raises PropertyChanged, so the view reads back the unchanged cached value. The
 * primary and secondary points are also highlighted in the selection preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Pattern.Features;

namespace Quaneren.Presentation.Pattern.Elements.Poly
{
    [Obfuscation(Exclude = true)]
    public class PolyGeometry : ElementGeometry
    {
        /// <summary>
        /// Point numbers in this class are 1-based, and every lookup subtracts 1 to index Geometry;
        /// the starting value of 1 selects the first segment.
        /// </summary>
        int _primaryPointNumber = 1;
        /// <summary>
        /// Cached display values for the selected segment. They change through Set, so bindings are
        /// notified, and they are re-read from the entity whenever the segment or the entity
        /// changes.
        /// </summary>
        double _startX;
        double _startY;
        double _endX;
        double _endY;
        double _deltaX;
        double _deltaY;
        double _length;
        double _angle;
        bool _isGeometryClosed;

        public PolyGeometry(IEditor editor, Entity entity)
            : base(editor)
        {
            // Any entity that is not a PolyEntity, null included, throws here; the reads below
            // need at least two geometry points, and they take points 0 and 1 to match the initial
            // primary number of 1.
            this.Entity = entity as PolyEntity ?? throw new ArgumentNullException(nameof(entity));
            this._startX = this.Entity.Geometry[0].X;
            this._startY = this.Entity.Geometry[0].Y;
            this._endX = this.Entity.Geometry[1].X;
            this._endY = this.Entity.Geometry[1].Y;
            this._deltaX = this.NativeDelta.X;
            this._deltaY = this.NativeDelta.Y;
            this._length = this.NativeDelta.Abs();
            this._angle = this.NativeDelta.Angle;
            this._isGeometryClosed = this.Entity.IsClosed;
            if (this.IsShowingGeometryPointSelectionPreview)
            {
                this.CreateGeometryPointSelectionPreview();
            }
        }

        public PolyEntity Entity { get; private set; }

        /// <summary>
        /// Re-reads every cached field for the current primary/secondary pair, then refreshes the
        /// preview so the highlighted points follow the selection.
        /// </summary>
        void SetPropertiesFromEntity()
        {
            this.Set(() => this.StartX, ref this._startX, this.Entity.Geometry[this.PrimaryPointNumber - 1].X);
            this.Set(() => this.StartY, ref this._startY, this.Entity.Geometry[this.PrimaryPointNumber - 1].Y);
            this.Set(() => this.EndX, ref this._endX, this.Entity.Geometry[this.SecondaryPointNumber - 1].X);
            this.Set(() => this.EndY, ref this._endY, this.Entity.Geometry[this.SecondaryPointNumber - 1].Y);
            this.Set(() => this.DeltaX, ref this._deltaX, this.NativeDelta.X);
            this.Set(() => this.DeltaY, ref this._deltaY, this.NativeDelta.Y);
            this.Set(() => this.Length, ref this._length, this.NativeDelta.Abs());
            this.Set(() => this.Angle, ref this._angle, this.NativeDelta.Angle);
            this.Set(() => this.IsGeometryClosed, ref this._isGeometryClosed, this.Entity.IsClosed);
            this.RefreshGeometryPointSelectionPreview();
        }

        /// <summary>
        /// Example: with 5 geometry points and primary number 4, a replacement with 4 points allows
        /// at most 3, so the primary becomes 3 and the segment is points 3 to 4.
        /// </summary>
        public override void Refresh(Entity entity)
        {
            this.Entity = (PolyEntity) entity;
            this.RaisePropertyChanged(() => this.TotalLength);
            this.RaisePropertyChanged(() => this.MaximumPrimaryPointNumber);
            // The largest valid primary number is Count - 1, because the selected point needs a
            // following point.
            if (this.PrimaryPointNumber > this.Entity.Geometry.Count - 1)
            {
                this.PrimaryPointNumber = this.Entity.Geometry.Count - 1;
                this.RaisePropertyChanged(() => this.SecondaryPointNumber);
            }
            this.SetPropertiesFromEntity();
        }

        /// <summary>
        /// The setter does no range check. Refresh and the selection handler clamp the value before
        /// they assign it.
        /// </summary>
        public int PrimaryPointNumber
        {
            get { return this._primaryPointNumber; }
            set
            {
                if (this._primaryPointNumber == value)
                {
                    return;
                }
                this.Set(() => this.PrimaryPointNumber, ref this._primaryPointNumber, value);
                this.RaisePropertyChanged(() => this.SecondaryPointNumber);
                this.SetPropertiesFromEntity();
            }
        }

        /// <summary>
        /// Returns what would be the number of the next point to the primary point. Will return 1 if primary
        /// point is the last point in the geometry and is closed.
        /// </summary>
        public int SecondaryPointNumber
        {
            get
            {
                // Example: with 5 points and primary 4, a closed poly yields 1 and an open one
                // yields 5.
                if (this.PrimaryPointNumber != this.Entity.Points.Count() - 1 || !this.Entity.IsClosed)
                {
                    return this.PrimaryPointNumber + 1;
                }
                return 1;
            }
        }

        /// <summary>
        /// The primary point can't be the last point, so the maximum is one less than the point
        /// count.
        /// </summary>
        public int MaximumPrimaryPointNumber
        {
            get { return this.Entity.Points.Count() - 1; }
        }

        protected override void Editor_GeometryPointSelectionRequested(object sender, GeometryPointSelectionRequestedEventArgs e)
        {
            // The event index is 0-based. Example: with 4 points, selecting index 3 gives 4, which
            // exceeds the maximum of 3, so the last segment (primary 3) is selected.
            var pointIndex = e.Index + 1;
            this.PrimaryPointNumber = pointIndex > this.MaximumPrimaryPointNumber ? this.MaximumPrimaryPointNumber : pointIndex;
        }

        public override void Focus(object state)
        {
            var point = state as GeometryPoint;
            // If the state is the last point, focus goes to the Start property; anything else,
            // including a null or non-GeometryPoint state, focuses the generic Point property.
            var focusState = point != null && point.PointIndex == this.Entity.Points.Count() - 1 ?
                PolyGeometryPointProperty.Start : PolyGeometryPointProperty.Point;
            base.Focus(focusState);
        }

        /// <summary>
        /// Yields nothing when the entity has no visual in the editor. Points that aren't found in
        /// the visual are skipped rather than yielded as null.
        /// </summary>
        protected override IEnumerable<GeometryPoint> GetGeometryPointsForSelectionPreview()
        {
            EntityVisual entityVisual;
            if (!((IEditor) this.Editor).EntityVisuals.TryGetValue(this.Entity, out entityVisual))
            {
                yield break;
            }
            var primaryGeometryPoint = entityVisual.GeometryPoints.FirstOrDefault(p => p.PointIndex == this.PrimaryPointNumber - 1);
            if (primaryGeometryPoint != null)
            {
                yield return primaryGeometryPoint;
            }
            var secondaryPointIndex = this.SecondaryPointNumber - 1;
            // A secondary index past the end of the visual's point list wraps to the first point.
            if (secondaryPointIndex >= entityVisual.GeometryPoints.Count)
            {
                secondaryPointIndex = 0;
            }
            var secondaryGeometryPoint = entityVisual.GeometryPoints.FirstOrDefault(p =>p.PointIndex == secondaryPointIndex);
            if (secondaryGeometryPoint != null)
            {
                yield return secondaryGeometryPoint;
            }
        }

        /// <summary>
        /// Shared signature of MakeEntityWithPoint and MakeEntityWithDelta, so both kinds of edit
        /// go through SetPointAtNumber. The index is 0-based, and a null result means the edit is
        /// rejected.
        /// </summary>
        delegate Entity MakeEntityMethod(int index, Point2d point);

        /// <summary>
        /// Moves the point at the 0-based index. If the new position is within LengthUnitsTolerance
        /// of the old one, it returns null and no change is made.
        /// </summary>
        private Entity MakeEntityWithPoint(int index, Point2d point)
        {
            var points = this.Entity.Points.ToList();
            if (points[index].IsWithinCircle(point, LengthUnitsTolerance))
            {
                return null;
            }
            points[index] = point;
            var pointIndex = 1;
            // The index advances only when nothing is removed, so a run of close points collapses
            // toward its first point. Example: (0,0), (0,0.01), (5,0): the second point is 0.01
            // from the first, below 0.0195, so it is removed and two points remain.
            while (pointIndex < points.Count)
            {
                if (points[pointIndex].DistanceTo(points[pointIndex - 1]) < 0.0195)
                {
                    points.RemoveAt(pointIndex);
                }
                else
                {
                    pointIndex++;
                }
            }
            // When only two points remain, the result is a LineEntity that keeps the poly's
            // layers, seam, dynamic entities, extension styles, order and ids.
            if (points.Count == 2)
            {
                return new LineEntity(this.Entity.Layer, this.Entity.SecondaryLayers, points[0], points[1],
                    this.Entity.Seam, this.Entity.DynamicEntities, this.Entity.ExtensionStyles, this.Entity.Order, this.Entity.PersistentId, this.Entity.PartTemplateId, this.Entity.ExcludeFromPerimeter);
            }
            return this.Entity.With(geometry: new Poly2d(points));
        }

        private bool SetPointAtNumber(double x, double y, int pointNumber, MakeEntityMethod method)
        {
            var point = new Point2d(x, y);

            // The maker receives a 0-based index. A null result means the edit was rejected, and
            // the caller then re-raises its property instead of storing the value.
            var entity = method(pointNumber - 1, point) as PolyEntity;
            if (entity == null)
            {
                return false;
            }
            // The breadcrumb records the coordinates, the 0-based index and the maker's method
            // name for the report.
            var breadcrumb = $"{nameof(this.SetPointAtNumber)}\nx,y: {x}, {y}\n{nameof(pointNumber)}: {pointNumber - 1}\n{nameof(method)}: {method.Method.Name}";
            var report = new PolyGeometryReport(this.Entity, entity, breadcrumb);
            this.Editor.ReplaceEntity(this.Entity, entity, report);
            return true;
        }

        public double StartX
        {
            get { return this._startX; }
            set
            {
                // Edits the primary point and keeps its cached Y. The cached field is updated only
                // after the replacement succeeds.
                if (this.SetPointAtNumber(value, this._startY, this.PrimaryPointNumber, this.MakeEntityWithPoint))
                {
                    this.Set(() => this.StartX, ref this._startX, value);
                }
                else
                {
                    this.RaisePropertyChanged(() => this.StartX);
                }
            }
        }

        public double StartY
        {
            get { return this._startY; }
            set
            {
                if (this.SetPointAtNumber(this._startX, value, this.PrimaryPointNumber, this.MakeEntityWithPoint))
                {
                    this.Set(() => this.StartY, ref this._startY, value);
                }
                else 
                {
                    this.RaisePropertyChanged(() => this.StartY);
                }
            }
        }

        public double EndX
        {
            get { return this._endX; }
            set
            {
                // Edits the secondary point. On a closed poly's last segment, the secondary number
                // is 1, so this moves the first point.
                if (this.SetPointAtNumber(value, this._endY, this.SecondaryPointNumber, this.MakeEntityWithPoint))
                {
                    this.Set(() => this.EndX, ref this._endX, value);
                }
                else
                {
                    this.RaisePropertyChanged(() => this.EndX);
                }
            }
        }

        public double EndY
        {
            get { return this._endY; }
            set
            {
                if (this.SetPointAtNumber(this._endX, value, this.SecondaryPointNumber, this.MakeEntityWithPoint))
                {
                    this.Set(() => this.EndY, ref this._endY, value);
                }
                else
                {
                    this.RaisePropertyChanged(() => this.EndY);
                }
            }
        }

        /// <summary>
        /// Moves point index+1 so that it lies at point index plus the requested delta, and returns
        /// null when the request is within tolerance of the current delta. Example: current delta
        /// (3,4) and request (0.01,0): the request is shorter than 0.0195, so the corrected delta
        /// is the unit direction (0.6,0.8) times 0.0195.
        /// </summary>
        Entity MakeEntityWithDelta(int index, Point2d delta)
        {
            var points = this.Entity.Points.ToList();
            var nativeDelta = points[index + 1] - points[index];
            var correctedDelta = delta;
            if (correctedDelta.Abs() < 0.0195)
            {
                correctedDelta = nativeDelta.Unit() * 0.0195;
            }
            // The rejection test uses the requested delta, not the corrected one.
            if (delta.IsWithinCircle(nativeDelta, LengthUnitsTolerance))
            {
                return null;
            }
            points[index + 1] = points[index] + correctedDelta;
            return this.Entity.With(geometry: new Poly2d(points));
        }

        /// <summary>
        /// Vector from the primary point to the secondary point; on a closed poly's last segment it
        /// points back toward the first point.
        /// </summary>
        Point2d NativeDelta
        {
            get 
            {
                return (this.Entity.Geometry[this.SecondaryPointNumber - 1] - this.Entity.Geometry[this.PrimaryPointNumber - 1]);
            }
        }

        public double DeltaX
        {
            get { return this._deltaX; }
            set
            {
                // Delta edits pass the primary number, so the maker keeps the primary point fixed
                // and moves the point that follows it.
                if (this.SetPointAtNumber(value, this._deltaY, this.PrimaryPointNumber, this.MakeEntityWithDelta))
                {
                    this.Set(() => this.DeltaX, ref this._deltaX, value);
                }
                else
                {
                    this.RaisePropertyChanged(() => this.DeltaX);
                }
            }
        }

        public double DeltaY
        {
            get { return this._deltaY; }
            set
            {
                if (this.SetPointAtNumber(this._deltaX, value, this.PrimaryPointNumber, this.MakeEntityWithDelta))
                {
                    this.Set(() => this.DeltaY, ref this._deltaY, value);
                }
                else
                {
                    this.RaisePropertyChanged(() => this.DeltaY);
                }
            }
        }

        /// <summary>
        /// The length is clamped to at least 0.0195. If the clamped value equals the cached length,
        /// Length is only re-raised, so the view drops its input.
        /// </summary>
        void ChangeLength(double length)
        {
            if (IsEqual(this._length, Math.Max(length, 0.0195)))
            {
                this.RaisePropertyChanged(() => this.Length);
                return;
            }
            // The cache is updated before the entity is replaced, so the view shows the clamped
            // value even when a smaller one was typed.
            this.Set(() => this.Length, ref this._length, Math.Max(length, 0.0195));

            var points = this.Entity.Points.ToList();
            var primaryPoint = points[this.PrimaryPointNumber - 1];
            var delta = points[this.PrimaryPointNumber] - primaryPoint;
            // Scales the segment about the primary vertex; a zero-length segment has no direction,
            // so it is extended along the x axis.
            if (delta.Abs() == 0)
                delta = new Point2d(1, 0);
            // Example: primary (0,0), next point (3,4), new length 10: the scale is 10/5 = 2, and
            // the next point becomes (6,8).
            var scale = this._length / delta.Abs();
            points[this.PrimaryPointNumber] = points[this.PrimaryPointNumber - 1] + delta * scale;
            var entity = this.Entity.With(geometry: new Poly2d(points));
            var breadcrumb = $"{nameof(this.ChangeLength)}\npoints: {this.PrimaryPointNumber - 1}-{this.PrimaryPointNumber}\nlength: {length}";
            var report = new PolyGeometryReport(this.Entity, entity, breadcrumb);
            this.Editor.ReplaceEntity(this.Entity, entity, report);
        }

        public double Length
        {
            get { return this._length; }
            set
            {
                this.ChangeLength(value);
            }
        }

        /// <summary>
        /// Rotates the point after the primary point about the primary point by the difference
        /// between the requested and current angles, so the segment length stays the same.
        /// </summary>
        void ChangeAngle(double angle)
        {
            var points = this.Entity.Points.ToList();
            var primaryPoint = points[this.PrimaryPointNumber - 1];
            var secondaryPoint = points[this.PrimaryPointNumber];
            var delta = secondaryPoint - primaryPoint;
            var deltaAngle = angle - delta.Angle;
            // An equal angle only re-raises Angle so the view shows the cached value again;
            // nothing is replaced.
            if (IsEqualAngle(angle, delta.Angle))
            {
                this.RaisePropertyChanged(() => this.Angle);
                return;
            }
            this.Set(() => this.Angle, ref this._angle, angle);
            points[this.PrimaryPointNumber] = secondaryPoint.RotateAbout(primaryPoint, deltaAngle);
            var entity = this.Entity.With(geometry: new Poly2d(points));
            var breadcrumb = $"{nameof(this.ChangeAngle)}\npoints: {this.PrimaryPointNumber - 1}-{this.PrimaryPointNumber}\nangle: {angle}";
            var report = new PolyGeometryReport(this.Entity, entity, breadcrumb);
            this.Editor.ReplaceEntity(this.Entity, entity, report);
        }

        public double Angle
        {
            get { return this._angle; }
            set
            {
                this.ChangeAngle(value);
            }
        }

        /// <summary>
        /// Returns the opened or closed point list, or null when the change can't be made. Opening
        /// drops the last point, which on a closed poly is the copy of the first that closing
        /// appends. Example: a closed square has 5 points, and opening leaves 4.
        /// </summary>
        Poly2d GetPolyGeometry(PolyEntity entity, bool isClosed)
        {
            if (!isClosed)
            {
                // More than 3 points are needed, so at least 3 remain after dropping one.
                if (entity.Geometry.Count > 3)
                {
                    return new Poly2d(entity.Points.Take(entity.Geometry.Count - 1), false);
                }
                // If the new points make the polyline too small for calculations,
                // the poly geometry will be converted to a line geometry.
                UniformMessageBox.ShowWarning(this.Editor.EditingSource.EditorWindow, Resources.RemovingPointFromShortPolyline, MessageBoxButton.OK);
                return null;
            }
            var points = entity.Geometry.ToList();
            // Return null if the geometry is already closed.
            if (points[0].DistanceTo(points.Last()) < 0.005)
            {
                return null;
            }
            points.Add(points[0]);
            return new Poly2d(points);
        }

        void ChangeIsCloseState(bool isClosed)
        {   
            // This early return also stops an unchanged value from reaching GetPolyGeometry.
            if (this._isGeometryClosed == isClosed)
            {
                return;
            }
            var polyGeometry = this.GetPolyGeometry(this.Entity, isClosed);
            if (polyGeometry == null)
            {
                this.RaisePropertyChanged(() => this.IsGeometryClosed);
                return;
            }
            this.Set(() => this.IsGeometryClosed, ref this._isGeometryClosed, isClosed);
            var entity = this.Entity.With(geometry: polyGeometry);
            // The report type matches the direction of the change, closing or opening, for the
            // undo history.
            var report = isClosed ? (OperationReport) new CloseGeometryReport(new[] { this.Entity }, new[] { entity }) :
                new OpenGeometryReport(new[] { this.Entity }, new[] { entity });
            this.Editor.ReplaceEntity(this.Entity, entity, report);
        }

        public bool IsGeometryClosed
        {
            get { return this._isGeometryClosed; }
            set
            {
                this.ChangeIsCloseState(value);
            }
        }

        /// <summary>
        /// Computed from the entity on every read rather than cached. Refresh raises its change
        /// because swapping in a new entity can alter it.
        /// </summary>
        public double TotalLength
        {
            get { return this.Entity.Geometry.GetArcLength(); }
        }
    }
}
