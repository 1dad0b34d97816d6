/*
 * Edits one segment of a polyline through bound properties: its start and end coordinates, the
 * delta between them, its length and its angle. PrimaryIndex picks the segment, and
 * UpdateProperties copies that segment's values into the cached fields and rebuilds the preview
 * handles. It runs when the index changes, when a point is selected, and when length units change.
 * Each setter ignores changes under 0.001. Otherwise it hands an index and the new value to a Make
 * function, which Host.PatternManager.Replace uses to build the replacement entity inside one
 * recorded undo step.
 */
using System;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Polyline
{
    [Obfuscation(Exclude = true)]
    public sealed class PolylineGeometry : Geometry
    {
        /// <summary>
        /// 1-based position of the segment's start point. SecondaryIndex is always one more, so the
        /// segment runs from array index PrimaryIndex-1 to array index PrimaryIndex.
        /// </summary>
        private int _primaryIndex;
        /// <summary>
        /// Cached segment values, written only by UpdateProperties. The setters compare new values
        /// against them and take the unchanged coordinate from them.
        /// </summary>
        private double _startX;
        private double _startY;
        private double _endX;
        private double _endY;
        private double _deltaX;
        private double _deltaY;
        private double _length;
        private double _angle;

        public PolylineGeometry(IToolHost host, EntityVisual visual,
            Geometry previousGeometry)
            : base(host, visual)
        {
            // A previous polyline editor passes on its segment choice, clamped to this entity's
            // MaximumIndex; anything else starts at the first segment. Assigning PrimaryIndex
            // already runs UpdateProperties.
            if (previousGeometry is PolylineGeometry polylineContent)
            {
                PrimaryIndex = Math.Min(polylineContent.PrimaryIndex, MaximumIndex);
            }
            else
            {
                PrimaryIndex = 1;
            }

            if (previousGeometry != null)
            {
                PreviewEnabled = previousGeometry.PreviewEnabled;
            }
        }

        protected override void BuildPreviewHandles()
        {
            var array = ((PolyEntity) Visual.Entity).Points.ToArray();
            if (array.Length < 2)
            {
                return;
            }

            var point = array[PrimaryIndex - 1];
            var point2 = array[SecondaryIndex - 1];
            // The same 0-based index picks both the point and its handle in Visual.Handles. The
            // start gets a preview handle created with 1d, and the end gets one created with 0.5.
            var geometryHandle = Visual.Handles[PrimaryIndex - 1];
            var geometryHandle2 = Visual.Handles[SecondaryIndex - 1];
            geometryHandle.AttachHandles(AddPreviewHandle(point, 1d));
            geometryHandle2.AttachHandles(AddPreviewHandle(point2, 0.5));
        }

        private void UpdateProperties()
        {
            // With fewer than two points this returns early, so the cached values and preview
            // handles stay as they were.
            var array = ((PolyEntity) Visual.Entity).Points.ToArray();
            if (array.Length < 2)
            {
                return;
            }

            var point = array[PrimaryIndex - 1];
            var point2 = array[SecondaryIndex - 1];
            // Example: start (1, 2) and end (4, 6) give delta (3, 4) and length 5. The angle is
            // the delta's angle passed through ConstrainAngle(true).
            var result = point2 - point;
            _startX = point.X;
            _startY = point.Y;
            _endX = point2.X;
            _endY = point2.Y;
            _deltaX = result.X;
            _deltaY = result.Y;
            _length = result.Abs();
            _angle = result.Angle.ConstrainAngle(true);
            ClearPreviewHandles();
            if (PreviewEnabled)
            {
                BuildPreviewHandles();
            }

            RaisePropertyChanged();
        }

        /// <summary>
        /// A unit change leaves the segment as it is, but re-running UpdateProperties raises the
        /// change notification so bound fields are refreshed.
        /// </summary>
        protected override void SettingsSource_LengthUnitsChanged(object sender, EventArgs e)
        {
            UpdateProperties();
        }

        public override void SelectPoint(GeometryHandle handle)
        {
            // No handle, or a handle without a point index, falls back to the first segment.
            if (handle == null || handle.PointIndex == -1)
            {
                PrimaryIndex = 1;
                return;
            }

            // An End handle makes its point the segment's end, and any other handle makes it the
            // start. Example: a handle at PointIndex 3 gives PrimaryIndex 3 (points 2 to 3) if it
            // is an End point, and otherwise 4 (points 3 to 4).
            PrimaryIndex = handle.PointType == GeometryPointType.End ? handle.PointIndex : handle.PointIndex + 1;
            UpdateProperties();
        }

        public int PrimaryIndex
        {
            get => _primaryIndex;
            set
            {
                Set(() => PrimaryIndex, ref _primaryIndex, value);
                UpdateProperties();
            }
        }

        public int SecondaryIndex => PrimaryIndex + 1;

        public int MaximumIndex => ((PolyEntity) Visual.Entity).Geometry.Count - 1;

        /// <summary>
        /// Builds the replacement after moving the point at the 0-based state.Index. Consecutive
        /// points closer than 0.01 are then merged by dropping the later one; each point is
        /// compared with the last point kept. Example: (0,0), (5,0), (10,0) with index 1 moved to
        /// (0,0.005) loses that point and leaves two points.
        /// </summary>
        private static Entity MakeEntityWithPoint(object state)
        {
            var state2 = (IndexedPointSource) state;
            var polyEntity = (PolyEntity) state2.Visual.Entity;
            var list = polyEntity.Points.ToList();
            list[state2.Index] = state2.Point;
            for (var i = 1; i < list.Count;)
            {
                if (list[i].DistanceTo(list[i - 1]) < 0.01)
                {
                    list.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            // Exactly two remaining points become a LineEntity that carries over the layers, seam,
            // dynamic entities, extension styles, order and ids. Any other count stays a polyline
            // with the new Poly2d as its geometry.
            if (list.Count == 2)
            {
                return new LineEntity(polyEntity.Layer, polyEntity.SecondaryLayers, list[0], list[1], polyEntity.Seam,
                    polyEntity.DynamicEntities, polyEntity.ExtensionStyles, polyEntity.Order, polyEntity.PersistentId,
                    polyEntity.PartTemplateId, polyEntity.ExcludeFromPerimeter);
            }

            return polyEntity.With(null, null, new Poly2d(list), null, null, null, null, null, null, null);
        }

        /// <summary>
        /// Takes a 1-based index and converts it to 0-based for the state. Record and Stop bracket
        /// the replacement so it becomes one undo step under the changed-point header.
        /// </summary>
        private void SetPointAtIndex(double x, double y, int index, Func<object, Entity> makeFunction)
        {
            var state = new IndexedPointSource(Visual, new Point2d(x, y), index - 1);
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, state, makeFunction, AddToHost);
            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.ChangedPolylinePointUndoHeader);
        }

        private void ChangeStartX(double x)
        {
            SetPointAtIndex(x, _startY, PrimaryIndex, MakeEntityWithPoint);
        }

        public double StartX
        {
            get => _startX;
            set
            {
                var position = value;
                // Differences under 0.001 count as no change, so writing back a displayed value
                // creates no replacement and no undo step.
                if (Math.Abs(_startX - position) < 0.001)
                {
                    return;
                }

                ChangeStartX(position);
            }
        }

        private void ChangeStartY(double y)
        {
            SetPointAtIndex(_startX, y, PrimaryIndex, MakeEntityWithPoint);
        }

        public double StartY
        {
            get => _startY;
            set
            {
                var position = value;
                if (Math.Abs(_startY - position) < 0.001)
                {
                    return;
                }

                ChangeStartY(position);
            }
        }

        private void ChangeEndX(double x)
        {
            // End coordinates edit the point at SecondaryIndex, one past the start.
            SetPointAtIndex(x, _endY, SecondaryIndex, MakeEntityWithPoint);
        }

        public double EndX
        {
            get => _endX;
            set
            {
                var position = value;
                if (Math.Abs(_endX - position) < 0.001)
                {
                    return;
                }

                ChangeEndX(position);
            }
        }

        private void ChangeEndY(double y)
        {
            SetPointAtIndex(_endX, y, SecondaryIndex, MakeEntityWithPoint);
        }

        public double EndY
        {
            get => _endY;
            set
            {
                var position = value;
                if (Math.Abs(_endY - position) < 0.001)
                {
                    return;
                }

                ChangeEndY(position);
            }
        }

        /// <summary>
        /// Moves the segment's end to the start plus the given delta, so the start stays fixed. A
        /// delta shorter than 0.02 is replaced by the current segment's direction scaled to 0.02.
        /// Example: a delta of (0.01, 0) on a segment pointing along +y becomes (0, 0.02).
        /// </summary>
        private Entity MakeEntityWithDelta(object state)
        {
            var state2 = (IndexedPointSource) state;
            var polyEntity = (PolyEntity) state2.Visual.Entity;
            var array = polyEntity.Points.ToArray();
            var point = state2.Point;
            if (point.Abs() < 0.02)
            {
                point = (array[state2.Index + 1] - array[state2.Index]).Unit() * 0.02;
            }

            array[state2.Index + 1] = array[state2.Index] + point;
            return polyEntity.With(null, null, new Poly2d(array), null, null, null, null, null, null, null);
        }

        private void ChangeDeltaX(double x)
        {
            SetPointAtIndex(x, _deltaY, PrimaryIndex, MakeEntityWithDelta);
        }

        public double DeltaX
        {
            get => _deltaX;
            set
            {
                var position = value;
                if (Math.Abs(_deltaX - position) < 0.001)
                {
                    return;
                }

                ChangeDeltaX(position);
            }
        }

        private void ChangeDeltaY(double y)
        {
            SetPointAtIndex(_deltaX, y, PrimaryIndex, MakeEntityWithDelta);
        }

        public double DeltaY
        {
            get => _deltaY;
            set
            {
                var position = value;
                if (Math.Abs(_deltaY - position) < 0.001)
                {
                    return;
                }

                ChangeDeltaY(position);
            }
        }

        private Entity MakeEntityWithLength(object state)
        {
            var state2 = (IndexedValueSource<double>) state;
            var polyEntity = (PolyEntity) state2.Visual.Entity;
            var array = polyEntity.Points.ToArray();
            var point = array[state2.Index];
            var point2 = array[state2.Index + 1] - point;
            // Scales the current segment to the requested length, so the direction is kept. For
            // example, a segment of length 4 given Value 10 has num 2.5. A zero-length segment has
            // no direction, so it is extended along the x axis.
            if (point2.Abs() == 0)
                point2 = new Point2d(1, 0);
            double num = state2.Value / point2.Abs();
            array[state2.Index + 1] = array[state2.Index] + point2 * num;
            return polyEntity.With(null, null, new Poly2d(array), null, null, null, null, null, null, null);
        }

        private void ChangeLength(double length)
        {
            var state = new IndexedValueSource<double>(Visual, length, PrimaryIndex - 1);
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, state, MakeEntityWithLength, AddToHost);
            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.ChangedPolylineLengthUndoHeader);
        }

        public double Length
        {
            get => _length;
            set
            {
                // Requests are clamped to at least 0.02, the same minimum that MakeEntityWithDelta
                // uses for a delta.
                if (Math.Abs(_length - value) < 0.001)
                {
                    return;
                }

                ChangeLength(Math.Max(0.02, value));
            }
        }

        /// <summary>
        /// Rotates the end point about the start by the difference between the requested angle and
        /// the current angle, so the segment keeps its length. Example: a segment at angle a asked
        /// for angle b is turned by b minus a.
        /// </summary>
        private static Entity MakeEntityWithAngle(object state)
        {
            var state2 = (IndexedValueSource<double>) state;
            var polyEntity = (PolyEntity) state2.Visual.Entity;
            var array = polyEntity.Points.ToArray();
            var point = array[state2.Index];
            var p = array[state2.Index + 1] - point;
            var angle = state2.Value - p.Angle;
            var p2 = array[state2.Index];
            var p3 = array[state2.Index + 1];
            array[state2.Index + 1] = p3.RotateAbout(p2, angle);
            return polyEntity.With(null, null, new Poly2d(array), null, null, null, null, null, null, null);
        }

        private void ChangeAngle(double angle)
        {
            var state = new IndexedValueSource<double>(Visual, angle.ConstrainAngle(true), PrimaryIndex - 1);
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, state, MakeEntityWithAngle, AddToHost);
            Host.UndoRedo.Stop(Quaneren.Presentation.Core.Properties.Resources.ChangedPolylineAngleUndoHeader);
        }

        public double Angle
        {
            get => _angle;
            set
            {
                if (Math.Abs(_angle - value) < 0.001)
                {
                    return;
                }

                ChangeAngle(value);
            }
        }
    }
}
