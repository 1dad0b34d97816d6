/*
 * Presents one Bezier seam's geometry as numeric properties: start and end coordinates, the chord
 * vector from start to end, its length and angle, and read-only handle values. The constructor
 * reads every value once from the visual's BezierEntity, and getters only return that snapshot.
 * Each setter wraps the new value in a PointSource or SimpleValueSource and passes it to the
 * host's PatternManager.Replace with a static factory that builds a new Bezier2d from the current
 * entity. Record and Stop on the host's UndoRedo bracket each replacement into one undo step.
 * Whenever a factory moves an endpoint, it moves that endpoint's handle by the same offset.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Bezier
{
    [SuppressMessage("ReSharper", "NotAccessedField.Local")]
    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [Obfuscation(Exclude = true)]
    public class BezierGeometry : Geometry
    {
        #region Fields

        /// <summary>
        /// Snapshot values taken in the constructor; a setter on one coordinate pairs the new value
        /// with the other coordinate's snapshot, not with a fresh reading of the entity.
        /// </summary>
        private readonly double _startX;
        private readonly double _startY;

        private readonly double _endX;
        private readonly double _endY;

        /// <summary>
        /// Chord vector End - Start; DeltaX and DeltaY edit this vector, not a position.
        /// </summary>
        private readonly double _deltaX;
        private readonly double _deltaY;

        /// <summary>
        /// Euclidean length of the chord; for a chord of (3, 4) this is 5.
        /// </summary>
        private readonly double _length;
        private readonly double _angle;

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="BezierGeometry"/> class.</summary>
        /// <param name="host">The host.</param>
        /// <param name="visual">The visual.</param>
        public BezierGeometry(IToolHost host, EntityVisual visual)
            : base(host, visual)
        {
            // The cast throws InvalidCastException if the visual's entity is not a BezierEntity.
            var bezierEntity = (BezierEntity)Visual.Entity;
            var delta = bezierEntity.End - bezierEntity.Start;
            var converter = Host.EditingSource.SettingsSource.LengthConverter;

            _startX = bezierEntity.Start.X;
            _startY = bezierEntity.Start.Y;
            
            _endX = bezierEntity.End.X;
            _endY = bezierEntity.End.Y;

            _deltaX = delta.X;
            _deltaY = delta.Y;

            _length = delta.Abs();
            _angle = delta.Angle.ConstrainAngle(true);

            // Only the V0 and V1 coordinates pass through the length converter's FromNative; the
            // other values here are stored as the entity reports them.
            V0X = converter.FromNative(bezierEntity.Geometry.V0.X);
            V0Y = converter.FromNative(bezierEntity.Geometry.V0.Y);

            // Distance from the start point to its handle.
            StartLength = (bezierEntity.Geometry.StartHandle - bezierEntity.Start).Abs();
            StartAngle = bezierEntity.StartVector.Angle.ConstrainAngle(true);

            V1X = converter.FromNative(bezierEntity.Geometry.V1.X);
            V1Y = converter.FromNative(bezierEntity.Geometry.V1.Y);

            EndLength = (bezierEntity.Geometry.EndHandle - bezierEntity.End).Abs();
            // The end vector's angle is turned by half a turn (π) before it is constrained, so
            // EndAngle reports the opposite of EndVector's direction.
            EndAngle = (bezierEntity.EndVector.Angle + Math.PI).ConstrainAngle(true);
        }

        #endregion

        #region Except

        #region MakeEntity

        /// <summary>
        /// Runs makeFunction on the PointSource inside one undo step. Record must come before
        /// Replace and Stop after it, or the change is not captured as a single labelled step.
        /// </summary>
        private void SetPoint(double x, double y, Func<Object, Entity> makeFunction)
        {
            var source = new PointSource(Visual, new Point2d(x, y));
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(Visual.Entity, source, makeFunction, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedBezierSeamUndoHeader);
        }

        /// <summary>
        /// Moves the start and shifts the start handle by the same delta, so the handle keeps its
        /// offset from the start; the end and its handle stay put. Example: start (0, 0), handle
        /// (1, 1), new start (2, 0) gives delta (2, 0) and handle (3, 1).
        /// </summary>
        private static Entity ChangeStart(Object state)
        {
            var source = (PointSource)state;
            var entity = (BezierEntity)source.Visual.Entity;
            var delta = source.Point - entity.Start;
            var newGeometry = new Bezier2d(source.Point, entity.Geometry.StartHandle+delta, entity.Geometry.EndHandle, entity.End);
            return entity.WithGeometry(newGeometry);
        }

        #endregion

        #region StartX

        /// <summary>
        /// Y comes from the snapshot, so only X changes.
        /// </summary>
        private void ChangeStartX(double x)
        {
            SetPoint(x, _startY, ChangeStart);
        }

        /// <summary>
        /// Gets or sets the StartX value.
        /// </summary>
        public double StartX
        {
            get { return _startX; }
            set { ChangeStartX(value); }
        }

        #endregion

        #region StartY

        private void ChangeStartY(double y)
        {
            SetPoint(_startX, y, ChangeStart);
        }

        /// <summary>
        /// Gets or sets the StartY value.
        /// </summary>
        public double StartY
        {
            get { return _startY; }
            set { ChangeStartY(value); }
        }

        #endregion

        #region EndX

        /// <summary>
        /// Mirror of ChangeStart for the end: the end handle moves with the end, and the start side
        /// is untouched.
        /// </summary>
        private static Entity ChangeEnd(Object state)
        {
            var source = (PointSource)state;
            var entity = (BezierEntity)source.Visual.Entity;
            var delta = source.Point - entity.End;
            var newGeometry = new Bezier2d(entity.Start, entity.Geometry.StartHandle, entity.Geometry.EndHandle + delta, source.Point);
            return entity.WithGeometry(newGeometry);
        }

        private void ChangeEndX(double x)
        {
            SetPoint(x, _endY, ChangeEnd);
        }

        /// <summary>
        /// Gets or sets the EndX value.
        /// </summary>
        public double EndX
        {
            get { return _endX; }
            set { ChangeEndX(value); }
        }

        #endregion

        #region EndY

        private void ChangeEndY(double y)
        {
            SetPoint(_endX, y, ChangeEnd);
        }

        /// <summary>
        /// Gets or sets the EndY value.
        /// </summary>
        public double EndY
        {
            get { return _endY; }
            set { ChangeEndY(value); }
        }

        #endregion

        #region DeltaX

        /// <summary>
        /// Treats the point as the new chord vector. Vectors shorter than 0.02 are stretched to
        /// 0.02 along their own direction. The end becomes Start + delta, and the end handle moves
        /// by the same adjustment. Example: start (1, 1), end (4, 5), current delta (3, 4), new
        /// delta (6, 8): adjustment (3, 4), new end (7, 9).
        /// </summary>
        private static Entity MakeEntityWithDelta(Object state)
        {
            var source = (PointSource)state;
            var entity = (BezierEntity)source.Visual.Entity;
            
            var delta = source.Point;
            if (delta.Abs() < 0.02)
                delta = delta.Unit()*0.02;
            
            var currentDelta = entity.End - entity.Start;
            var adjustment = delta - currentDelta;
            var newGeometry = new Bezier2d(entity.Start, entity.Geometry.StartHandle, entity.Geometry.EndHandle + adjustment, entity.Start+delta);
            return entity.WithGeometry(newGeometry);
        }

        /// <summary>
        /// The new X is paired with the snapshot Y of the chord.
        /// </summary>
        private void ChangeDeltaX(double x)
        {
            SetPoint(x, _deltaY, MakeEntityWithDelta);
        }

        /// <summary>
        /// Gets or sets the DeltaX value.
        /// </summary>
        public double DeltaX
        {
            get { return _deltaX; }
            set { ChangeDeltaX(value); }
        }

        #endregion

        #region DeltaY

        private void ChangeDeltaY(double y)
        {
            SetPoint(_deltaX, y, MakeEntityWithDelta);
        }

        /// <summary>
        /// Gets or sets the DeltaY value.
        /// </summary>
        public double DeltaY
        {
            get { return _deltaY; }
            set { ChangeDeltaY(value); }
        }

        #endregion

        #region Length

        /// <summary>
        /// Scales the chord about the start point to the requested length. For example, a chord of
        /// (3, 4) with value 10 gives factor 2 and a new end at start + (6, 8). A zero-length chord
        /// has no direction, so it is extended along the x axis.
        /// </summary>
        private static Entity MakeEntityWithLength(Object state)
        {
            var source = (SimpleValueSource<double>)state;
            var entity = (BezierEntity)source.Visual.Entity;

            var currentDelta = entity.End - entity.Start;
            if (currentDelta.Abs() == 0)
                currentDelta = new Point2d(1, 0);
            var factor = source.Value/currentDelta.Abs();
            var newEnd = entity.Start + currentDelta*factor;
            // The end handle is shifted by the same amount as the end, so its offset from the end
            // is kept.
            var adjustment = newEnd - entity.End;
            var newGeometry = new Bezier2d(entity.Start, entity.Geometry.StartHandle, entity.Geometry.EndHandle + adjustment, newEnd);
            return entity.WithGeometry(newGeometry);
        }

        /// <summary>
        /// Same undo bracketing as SetPoint, but the value travels as a SimpleValueSource because a
        /// length is a scalar.
        /// </summary>
        private void ChangeLength(double length)
        {
            var source = new SimpleValueSource<double>(Visual, length);
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(source.Visual.Entity, source, MakeEntityWithLength, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedBezierSeamUndoHeader);
        }

        /// <summary>
        /// Gets or sets the Length value.
        /// </summary>
        public double Length
        {
            get { return _length; }
            // Lengths below 0.02 are raised to 0.02, which keeps the chord from collapsing to a
            // point.
            set { ChangeLength(Math.Max(0.02, value)); }
        }

        #endregion

        #region Angle

        /// <summary>
        /// The rotation is the target angle minus the chord's current angle. Example: a current
        /// angle of 0.5 and a target of 1.2 give a rotation of 0.7. The end is turned about the
        /// start by that amount, and the end handle is translated, not rotated, by the end's
        /// displacement.
        /// </summary>
        private static Entity MakeEntityWithRotation(Object state)
        {
            var source = (SimpleValueSource<double>)state;
            var entity = (BezierEntity)source.Visual.Entity;

            var delta = entity.End - entity.Start;
            var rotation = source.Value - delta.Angle;
            var newEnd = entity.End.RotateAbout(entity.Start, rotation);
            var adjustment = newEnd - entity.End;
            var newGeometry = new Bezier2d(entity.Start, entity.Geometry.StartHandle, entity.Geometry.EndHandle + adjustment, newEnd);
            return entity.WithGeometry(newGeometry);
        }

        private void ChangeAngle(double angle)
        {
            // The target goes through the same ConstrainAngle(true) as the Angle getter's value,
            // so what is set and what is shown share one range.
            var source = new SimpleValueSource<double>(Visual, angle.ConstrainAngle(true));
            Host.UndoRedo.Record();
            Host.PatternManager.Replace(source.Visual.Entity, source, MakeEntityWithRotation, AddToHost);
            Host.UndoRedo.Stop(Resources.ChangedBezierSeamUndoHeader);
        }

        /// <summary>
        /// Gets or sets the Angle value.
        /// </summary>
        public double Angle
        {
            get { return _angle; }
            set { ChangeAngle(value); }
        }

        #endregion

        #endregion

        /// <summary>
        /// Read-only and computed once in the constructor; the handles cannot be edited through
        /// this object.
        /// </summary>
        public double V0X { get; }
        public double V0Y { get; }
        public double StartLength { get; }
        public double StartAngle { get; }
        public double V1X { get; }
        public double V1Y { get; }
        public double EndLength { get; }
        public double EndAngle { get; }
    }
}
