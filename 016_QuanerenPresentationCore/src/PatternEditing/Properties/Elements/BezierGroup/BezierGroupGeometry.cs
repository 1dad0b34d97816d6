/*
 * Backs the geometry section of a Bezier group properties panel, where one curve of the group is
 * selected by a one-based index and its start point, end point, offset, length and angle are shown
 * and edited. UpdateProperties reads the entity's on-curve points and the selected Bezier2d into
 * cached fields whenever the selection or the length units change, and the getters return those
 * caches. The editable setters do not write the caches: each builds a state object, records an
 * undo step and asks the pattern manager to replace the entity with one built by a static Make
 * function. Replace is given the AddToHost callback, which carries the selection to the panel the
 * host then shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.GeometryBuilders;
using Quaneren.Presentation.Core.GeometryBuilders.Curves;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using GalaSoft.MvvmLight;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.BezierGroup
{
    [Obfuscation(Exclude = true)]
    public sealed class BezierGroupGeometry : Geometry
    {
        /// <summary>
        /// One-based number of the selected curve: curve k runs from curve point k-1 to curve point
        /// k, so valid values run from 1 to MaximumIndex.
        /// </summary>
        private int _selectedIndex;

        /// <summary>
        /// Cached values of the selected segment, refreshed by UpdateProperties; the delta is end
        /// minus start, and the length and angle are taken from that delta.
        /// </summary>
        private double _startX;
        private double _startY;
        private double _endX;
        private double _endY;
        private double _deltaX;
        private double _deltaY;
        private double _length;
        private double _angle;

        public BezierGroupGeometry(IToolHost host, EntityVisual visual, Geometry previousGeometry)
            : base(host, visual)
        {
            // A geometry rebuilt after a replacement keeps the earlier selection, clamped to the
            // current curve count; any other predecessor, or none, starts on the first curve.
            var safe = previousGeometry as BezierGroupGeometry;
            if (safe != null)
            {
                SelectedIndex = Math.Min(safe.SelectedIndex, MaximumIndex);
            }
            else
            {
                SelectedIndex = 1;
            }
            

            // The preview setting carries over from any previous geometry, even one of another
            // type.
            if (previousGeometry != null)
            {
                PreviewEnabled = previousGeometry.PreviewEnabled;
            }
        }

        protected override void BuildPreviewHandles()
        {
            // The start and end points of the selected curve are paired with the handles at the
            // same positions, which relies on the visual listing these handles in curve-point
            // order.
            var points = GetCurvePoints((BezierGroupEntity)Visual.Entity).ToList();
            Point2d startPoint = points[SelectedIndex - 1];
            Point2d endPoint = points[SelectedIndex];

            var curveHandles = GetCurveHandles(Visual).ToList();
            GeometryHandle startHandle = curveHandles[SelectedIndex - 1];
            GeometryHandle endHandle = curveHandles[SelectedIndex];
            startHandle.AttachHandles(AddPreviewHandle(startPoint, 1));
            endHandle.AttachHandles(AddPreviewHandle(endPoint, 0.5));
        }

        private static IEnumerable<Point2d> GetCurvePoints(BezierGroupEntity entity)
        {
            // Yields each curve's start followed by the group's end, so N curves give N+1 points;
            // for three curves, points 0 to 3.
            return entity.Geometry.Curves.Select(c => c.Start).Concat(new[] {entity.End});
        }

        private static IEnumerable<GeometryHandle> GetCurveHandles(EntityVisual visual)
        {
            // Keeps only the handles for on-curve points, so handle i here lines up with point i
            // from GetCurvePoints.
            return visual.Handles
                .Where(h => 
                    h.Property.Equals(BezierGroupHandleProperty.Start) || 
                    h.Property.Equals(BezierGroupHandleProperty.End) ||
                    h.Property.Equals(BezierGroupHandleProperty.CurvePoint));
        }

        private void UpdateProperties()
        {
            var entity = (BezierGroupEntity) Visual.Entity;

            var points = GetCurvePoints(entity).ToList();
            Point2d startPoint = points[SelectedIndex - 1];
            Point2d endPoint = points[SelectedIndex];
            Point2d diff = endPoint - startPoint;

            _startX = startPoint.X;
            _startY = startPoint.Y;
            _endX = endPoint.X;
            _endY = endPoint.Y;
            _deltaX = diff.X;
            _deltaY = diff.Y;
            _length = diff.Abs();
            _angle = diff.Angle.ConstrainAngle();

            // The selected curve is cast to Bezier2d; its control vectors, and each tangent
            // handle's length and angle measured from its own end point, are cached in the
            // read-only auto-properties.
            var curve = (Bezier2d)entity.Geometry.Curves.ToList()[SelectedIndex - 1];
            V0X = curve.V0.X;
            V0Y = curve.V0.Y;
            V1X = curve.V1.X;
            V1Y = curve.V1.Y;
            StartLength = (curve.StartHandle - curve.Start).Abs();
            StartAngle = (curve.StartHandle - curve.Start).Angle.ConstrainAngle();
            EndLength = (curve.EndHandle - curve.End).Abs();
            EndAngle = (curve.EndHandle - curve.End).Angle.ConstrainAngle();


            // Preview handles are rebuilt for the new selection only when preview is enabled, and
            // a change notification is raised afterwards.
            ClearPreviewHandles();
            if (PreviewEnabled)
            {
                BuildPreviewHandles();
            }

            RaisePropertyChanged();
        }

        protected override void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            // Displayed values are recomputed when the length units change.
            UpdateProperties();
        }

        public override void SelectPoint(GeometryHandle handle)
        {
            // A null handle, or one that is not an on-curve handle, resets the selection to the
            // first curve.
            if (handle == null)
            {
                SelectedIndex = 1;
                return;
            }

            var handles = GetCurveHandles(Visual).ToList();
            int index = handles.IndexOf(handle);
            if (index == -1)
            {
                SelectedIndex = 1;
                return;
            }

            // A picked point selects the curve that starts at it, except the last point, which
            // selects the last curve; with four points, point 0 selects curve 1 and point 3
            // selects curve 3.
            SelectedIndex = (index == handles.Count - 1) ? handles.Count - 1 : index + 1;
            UpdateProperties();
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Setting the index always recomputes the cached values, even when the value is
                // unchanged.
                Set(() => SelectedIndex, ref _selectedIndex, value);
                UpdateProperties();
            }
        }

        public int MaximumIndex
        {
            get
            {
                // Upper bound for SelectedIndex: the number of curves in the group.
                var entity = (BezierGroupEntity)Visual.Entity;
                return entity.Geometry.Curves.Count();
            }
        }

        protected override void AddToHost(object state, Entity entity)
        {
            // Runs after the replacement; once the base has added the new entity, the selection is
            // copied onto the geometry of the Bezier group panel the host now shows, so the same
            // curve stays selected.
            base.AddToHost(state, entity);

            var props = Host.PanelContent as BezierGroupProperties;
            if (props == null)
            {
                return;
            }

            var geometry = (BezierGroupGeometry)props.Geometry;
            geometry.SelectedIndex = SelectedIndex;
        }

        #region Point

        private static Quaneren.Core.Entities.Entity MakeEntityWithPoint(object state)
        {
            // On-curve point i sits at control index i*3, with entries i*3-1 and i*3+1 beside it.
            // The point is moved and both neighbours shift by the same delta, so its tangents keep
            // their shape; the first and last points have only one neighbour. For point 2 moved
            // from (4,0) to (5,1), entries 5 and 7 shift by (1,1).
            var pointSource = (IndexedPointSource) state;

            var originalEntity = (BezierGroupEntity) pointSource.Visual.Entity;
            var controlPoints = originalEntity.ControlPoints.ToArray();

            int index = pointSource.Index*3;
            Point2d delta = pointSource.Point - controlPoints[index];

            if (index - 1 >= 0)
            {
                controlPoints[index - 1] += delta;
            }

            controlPoints[index] = pointSource.Point;

            if (index < controlPoints.Length - 1)
            {
                controlPoints[index + 1] += delta;
            }

            return originalEntity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        private void SetPointAtIndex(double x, double y, int index, Func<object, Quaneren.Core.Entities.Entity> makeFunction)
        {
            // The one-based index becomes a zero-based curve-point index; the start setters pass
            // SelectedIndex (the start point) and the end setters pass SelectedIndex+1 (the end
            // point).
            var source = new IndexedPointSource(Visual, new Point2d(x, y), index - 1);

            // Record and Stop bracket the replacement so it becomes one undo step under the Bezier
            // seam header.
            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, makeFunction, AddToHost);

            Host.UndoRedo.Stop(Resources.ChangedBezierSeamUndoHeader);
        }

        private void ChangeStartX(double x)
        {
            SetPointAtIndex(x, _startY, SelectedIndex, MakeEntityWithPoint);
        }

        /// <summary>
        /// The getter returns the cache; the setter only requests a replacement, and the shown
        /// value changes once AddToHost sets SelectedIndex again and UpdateProperties reruns.
        /// </summary>
        public double StartX
        {
            get { return _startX; }
            set { ChangeStartX(value); }
        }

        private void ChangeStartY(double y)
        {
            SetPointAtIndex(_startX, y, SelectedIndex, MakeEntityWithPoint);
        }

        public double StartY
        {
            get { return _startY; }
            set { ChangeStartY(value); }
        }

        private void ChangeEndX(double x)
        {
            SetPointAtIndex(x, _endY, SelectedIndex + 1, MakeEntityWithPoint);
        }

        public double EndX
        {
            get { return _endX; }
            set { ChangeEndX(value); }
        }

        private void ChangeEndY(double y)
        {
            SetPointAtIndex(_endX, y, SelectedIndex + 1, MakeEntityWithPoint);
        }

        public double EndY
        {
            get { return _endY; }
            set { ChangeEndY(value); }
        }

        #endregion

        #region Delta

        private static Quaneren.Core.Entities.Entity MakeEntityWithDelta(object state)
        {
            // Index is the start point of the selected curve, and the requested vector becomes the
            // new end point relative to that start; the end point sits at control index
            // (Index+1)*3.
            var deltaSource = (IndexedPointSource)state;

            var originalEntity = (BezierGroupEntity)deltaSource.Visual.Entity;
            Point2d[] points = GetCurvePoints(originalEntity).ToArray();
            var controlPoints = originalEntity.ControlPoints.ToArray();

            int index = (deltaSource.Index + 1) * 3;

            Point2d delta = deltaSource.Point;
            // A requested vector shorter than 0.02 is replaced by one of length 0.02 along the
            // current segment direction.
            if (delta.Abs() < 0.02)
            {
                delta = (points[deltaSource.Index + 1] - points[deltaSource.Index]).Unit() * 0.02;
            }

            Point2d diff = points[deltaSource.Index + 1] - points[deltaSource.Index];
            // The handles beside the end point move by the change in the vector: start (0,0), end
            // (10,0) and a requested (10,5) give an offset of (0,5) and a new end at (10,5).
            Point2d offset = delta - diff;

            if (index - 1 >= 0)
            {
                controlPoints[index - 1] += offset;
            }

            controlPoints[index] = points[deltaSource.Index] + delta;

            if (index < controlPoints.Length - 1)
            {
                controlPoints[index + 1] += offset;
            }

            return originalEntity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        private void ChangeDeltaX(double x)
        {
            SetPointAtIndex(x, _deltaY, SelectedIndex, MakeEntityWithDelta);
        }

        public double DeltaX
        {
            get { return _deltaX; }
            set { ChangeDeltaX(value); }
        }

        private void ChangeDeltaY(double y)
        {
            SetPointAtIndex(_deltaX, y, SelectedIndex, MakeEntityWithDelta);
        }

        public double DeltaY
        {
            get { return _deltaY; }
            set { ChangeDeltaY(value); }
        }
        #endregion

        #region Length

        private static Quaneren.Core.Entities.Entity MakeEntityWithLength(object state)
        {
            var lengthState = (IndexedValueSource<double>)state;

            var originalEntity = (BezierGroupEntity)lengthState.Visual.Entity;
            var points = GetCurvePoints(originalEntity).ToArray();

            Point2d startPoint = points[lengthState.Index];
            Point2d endPoint = points[lengthState.Index + 1];
            Point2d roughDiff = endPoint - startPoint;
            // A zero-length segment has no direction, so it is extended along the x axis.
            if (roughDiff.Abs() == 0)
            {
                roughDiff = new Point2d(1, 0);
            }
            // The current direction is scaled to the requested length: start (0,0), end (3,4) and
            // length 10 give factor 2, a new end at (6,8), and handle shifts of (3,4).
            double factor = lengthState.Value/roughDiff.Abs();
            Point2d diff = startPoint + roughDiff*factor;

            Point2d constrainedDiff = diff - endPoint;
            var controlPoints = originalEntity.ControlPoints.ToArray();

            int index = (lengthState.Index + 1)*3;
            if (index - 1 >= 0)
            {
                controlPoints[index - 1] += constrainedDiff;
            }

            controlPoints[index] = diff;

            if (index < controlPoints.Length - 1)
            {
                controlPoints[index + 1] += constrainedDiff;
            }

            return originalEntity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        private void ChangeLength(double length)
        {
            var source = new IndexedValueSource<double>(Visual, length, SelectedIndex - 1);

            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithLength, AddToHost);

            Host.UndoRedo.Stop(Resources.ChangedBezierSeamUndoHeader);
        }

        public double Length
        {
            get { return _length; }
            // Lengths below 0.02 are raised to 0.02 before the replacement.
            set { ChangeLength(Math.Max(0.02, value)); }
        }

        #endregion

        #region Angle

        private static Quaneren.Core.Entities.Entity MakeEntityWithAngle(object state)
        {
            var angleSource = (IndexedValueSource<double>)state;

            var originalEntity = (BezierGroupEntity)angleSource.Visual.Entity;
            var controlPoints = originalEntity.ControlPoints.ToArray();

            int index = (angleSource.Index + 1) * 3;
            var points = GetCurvePoints(originalEntity).ToArray();
            Point2d startPoint = points[angleSource.Index];
            Point2d endPoint = points[angleSource.Index + 1];
            Point2d diff = endPoint - startPoint;
            // The end point is rotated about the start by the difference between the requested and
            // current angles, and its neighbouring handles move with it by the resulting offset.
            double delta = angleSource.Value - diff.Angle;

            Point2d newPoint = endPoint.RotateAbout(startPoint, delta);
            Point2d offset = newPoint - controlPoints[index];

            if (index - 1 >= 0)
            {
                controlPoints[index - 1] += offset;
            }

            controlPoints[index] = newPoint;

            if (index < controlPoints.Length - 1)
            {
                controlPoints[index + 1] += offset;
            }

            return originalEntity.WithGeometry(new BezierGroup2d(controlPoints));
        }

        private void ChangeAngle(double angle)
        {
            // The requested angle is normalized with ConstrainAngle before it goes into the state.
            var source = new IndexedValueSource<double>(Visual, angle.ConstrainAngle(), SelectedIndex - 1);

            Host.UndoRedo.Record();

            Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithAngle, AddToHost);

            Host.UndoRedo.Stop(Resources.ChangedBezierSeamUndoHeader);
        }

        public double Angle
        {
            get { return _angle; }
            set { ChangeAngle(value); }
        }
        #endregion

        /// <summary>
        /// Read-only details of the selected curve, set by UpdateProperties; nothing is written
        /// back to the entity from them.
        /// </summary>
        public double V0X { get; private set; }       
        public double V0Y { get; private set; }
        public double V1X { get; private set; }
        public double V1Y { get; private set; }

        public double StartLength { get; private set; }
        public double StartAngle { get; private set; }

        public double EndLength { get; private set; }
        public double EndAngle { get; private set; }

        /// <summary>
        /// One more than SelectedIndex, so 3 when curve 2 is selected.
        /// </summary>
        public int NextIndex
        {
            get { return SelectedIndex + 1; }
        }
    }
}
