/*
 * Exposes a Bezier entity's endpoints, chord delta, chord length and chord angle as editable
 * numbers, and reports its handle vectors read-only. Editable values are cached in fields. Each
 * setter builds a new BezierEntity with With and passes it, together with a BezierGeometryReport
 * of the old and new entity, to Editor.ReplaceEntity. A setter whose value lies within tolerance
 * of the current one changes nothing and only re-raises notification. Refresh takes a new entity,
 * resyncs every cached field and re-announces the derived handle properties.
 */
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Core.Properties;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Linq.Expressions;

using static Quaneren.Core.Mathematics.DoubleExtensions;

namespace Quaneren.Presentation.Pattern.Elements.Bezier
{
  [Obfuscation(Exclude = true)]
  public class BezierGeometry : ElementGeometry
  {
    #region Constructors

    public BezierGeometry(IEditor editor, Entity entity) : base(editor)
    {
      // Both a null entity and a non-Bezier entity fail the cast and throw ArgumentNullException.
      Entity = entity as BezierEntity ?? throw new ArgumentNullException(nameof(entity));
      _startX = Entity.Start.X;
      _startY = Entity.Start.Y;
      _endX = Entity.End.X;
      _endY = Entity.End.Y;
      _deltaX = NativeDelta.X;
      _deltaY = NativeDelta.Y;
      _length = NativeDelta.Abs();
      _angle = NativeDelta.Angle;
    }

    #endregion

    #region Properties

    public BezierEntity Entity { get; private set; }

    #endregion

    #region Fields

    /// <summary>
    /// These caches back the getters, so they keep their values until Refresh or a setter writes
    /// them.
    /// </summary>
    private double _startX;
    private double _startY;
    private double _endX;
    private double _endY;
    private double _deltaX;
    private double _deltaY;
    private double _length;
    private double _angle;

    #endregion

    #region Public

    /// <summary>
    /// The handle values are computed from Entity and have no cache to Set, so their change
    /// notifications are raised explicitly.
    /// </summary>
    public override void Refresh(Entity entity)
    {
      Entity = (BezierEntity)entity;
      Set(() => StartX, ref _startX, Entity.Start.X);
      Set(() => StartY, ref _startY, Entity.Start.Y);
      Set(() => EndX, ref _endX, Entity.End.X);
      Set(() => EndY, ref _endY, Entity.End.Y);
      Set(() => DeltaX, ref _deltaX, NativeDelta.X);
      Set(() => DeltaY, ref _deltaY, NativeDelta.Y);
      Set(() => Length, ref _length, NativeDelta.Abs());
      Set(() => Angle, ref _angle, NativeDelta.Angle);
      RaisePropertyChanged(() => V0X);
      RaisePropertyChanged(() => V0Y);
      RaisePropertyChanged(() => V1X);
      RaisePropertyChanged(() => V1Y);
      RaisePropertyChanged(() => StartLength);
      RaisePropertyChanged(() => StartAngle);
      RaisePropertyChanged(() => EndLength);
      RaisePropertyChanged(() => EndAngle);
    }
    #endregion

    #region Implementation

    private delegate Entity MakeEntityMethod(Point2d point);

    /// <summary>
    /// The method returns null when the value is within tolerance, and the type test fails for
    /// null, so no replacement is made.
    /// </summary>
    private void SetPoint(double x, double y, MakeEntityMethod method)
    {
      Entity entity = method(new Point2d(x, y));
      if (!(entity is BezierEntity)) return;

      var bezierEntity = entity as BezierEntity;
      var report = new BezierGeometryReport(Entity, bezierEntity);
      Editor.ReplaceEntity(Entity, bezierEntity, report);
    }

    #region StartPoint

    /// <summary>
    /// The start handle moves by the same offset as the start point, which keeps the handle fixed
    /// relative to its endpoint. For example, start (0,0) moving to (5,0) carries handle (1,1) to
    /// (6,1).
    /// </summary>
    private Entity ChangeStart(Point2d point)
    {
      if (point.IsWithinCircle(Entity.Start, LengthUnitsTolerance))
      {
        // The fields are untouched here, so raising notification lets bound views fall back to the
        // cached values.
        RaisePropertyChanged(() => StartX);
        RaisePropertyChanged(() => StartY);
        return null;
      }

      Set(() => StartX, ref _startX, point.X);
      Set(() => StartY, ref _startY, point.Y);
      Point2d change = point - Entity.Start;
      return Entity.With(geometry: new Bezier2d(point, Entity.Geometry.StartHandle + change, Entity.Geometry.EndHandle, Entity.End ));
    }

    public double StartX
    {
      get { return _startX; }
      // A new X is paired with the cached Y, so editing one coordinate keeps the other.
      set { SetPoint(value, _startY, ChangeStart); }
    }

    public double StartY
    {
      get { return _startY; }
      set { SetPoint(_startX, value, ChangeStart); }
    }
    #endregion

    #region EndPont

    private Entity ChangeEnd(Point2d point)
    {
      if (point.IsWithinCircle(Entity.End, LengthUnitsTolerance))
      {
        RaisePropertyChanged(() => EndX);
        RaisePropertyChanged(() => EndY);
        return null;
      }

      Set(() => EndX, ref _endX, point.X);
      Set(() => EndY, ref _endY, point.Y);
      Point2d change = point - Entity.End;
      return Entity.With(geometry: new Bezier2d(Entity.Start, Entity.Geometry.StartHandle, 
        Entity.Geometry.EndHandle + change, point ));
    }

    public double EndX
    {
      get { return _endX; }
      set { SetPoint(value, _endY, ChangeEnd); }
    }

    public double EndY
    {
      get { return _endY; }
      set { SetPoint(_endX, value, ChangeEnd); }
    }


    #endregion

    #region Delta
    /// <summary>
    /// This is the chord vector from start to end, recomputed from the current entity on each read.
    /// </summary>
    private Point2d NativeDelta => Entity.End - Entity.Start;

    /// <summary>
    /// The start stays fixed and the end becomes Start + delta. The end handle moves by the same
    /// amount as the end. For example, start (0,0), end (10,0), handle (8,2) and new delta (10,5)
    /// give end (10,5) and handle (8,7).
    /// </summary>
    private Entity MakeEntityWithDelta(Point2d delta)
    {
      if (delta.IsWithinCircle(NativeDelta, LengthUnitsTolerance))
      {
        RaisePropertyChanged(() => DeltaX);
        RaisePropertyChanged(() => DeltaY);
        return null;
      }

      Set(() => DeltaX, ref _deltaX, delta.X);
      Set(() => DeltaY, ref _deltaY, delta.Y);
      return Entity.With(geometry: new Bezier2d(Entity.Start, Entity.Geometry.StartHandle, 
        Entity.Geometry.EndHandle + delta - NativeDelta, Entity.Start + delta ));
    }

    public double DeltaX
    {
      get { return _deltaX; }
      // The pair passed on is a delta, not a point, and reaches MakeEntityWithDelta as a Point2d.
      set { SetPoint(value, _deltaY, MakeEntityWithDelta); }
    }

    public double DeltaY
    {
      get { return _deltaY; }
      set { SetPoint(_deltaX, value, MakeEntityWithDelta); }
    }
    #endregion

    #region Length

    /// <summary>
    /// This method replaces the entity directly rather than through SetPoint, because the new value
    /// is a scalar.
    /// </summary>
    private void ChangeLength(double length)
    {
      if (IsEqual(_length, length))
      {
        RaisePropertyChanged(() => Length);
        return;
      }

      Set(() => Length, ref _length, length);
      // The scale factor is the new length over the current chord length. For example, 20 / 10 = 2
      // doubles the chord along the same direction. A chord of zero length has no direction, so
      // it is extended along the x axis.
      var delta = NativeDelta.Abs() == 0 ? new Point2d(1, 0) : NativeDelta;
      var f = _length / delta.Abs();
      Point2d end = Entity.Start + delta * f;
      // The end handle is translated by the end's movement, so the end tangent keeps its shape.
      Point2d change = end - Entity.End;
      BezierEntity entity = Entity.With( geometry: new Bezier2d(Entity.Start, Entity.Geometry.StartHandle, 
        Entity.Geometry.EndHandle + change, end ));

      var report = new BezierGeometryReport(Entity, entity);
      Editor.ReplaceEntity(Entity, entity, report);
    }

    public double Length
    {
      get { return _length; }
      set { ChangeLength(value); }
    }

    #endregion

    #region Angle

    /// <summary>
    /// The comparison and the stored value use the constrained angle. The rotation amount uses the
    /// raw input minus the chord's current angle.
    /// </summary>
    private void ChangeAngle(double angle)
    {
      if (IsEqualAngle(_angle, angle.ConstrainAngle()))
      {
        RaisePropertyChanged(() => Angle);
        return;
      }

      Set(() => Angle, ref _angle, angle.ConstrainAngle());
      var delAngle = angle - NativeDelta.Angle;
      // Rotating the end about the start keeps the chord length and changes only its direction.
      Point2d end = Entity.End.RotateAbout(Entity.Start, delAngle);
      // The end handle is translated, not rotated, by the end's displacement.
      Point2d change = end - Entity.End;

      BezierEntity entity = Entity.With(geometry: new Bezier2d(Entity.Start, Entity.Geometry.StartHandle, 
        Entity.Geometry.EndHandle + change, end ));
      var report = new BezierGeometryReport(Entity, entity);
      Editor.ReplaceEntity(Entity, entity, report);
    }

    public double Angle
    {
      get { return _angle; }
      set { ChangeAngle(value); }
    }
    #endregion

    /// <summary>
    /// V0 and V1 are read live from the geometry, which is why Refresh raises their notifications
    /// by hand.
    /// </summary>
    public double V0X => Entity.Geometry.V0.X;

    public double V0Y => Entity.Geometry.V0.Y;

    /// <summary>
    /// The start handle is given in polar form relative to the start point: its distance here, and
    /// its constrained direction below.
    /// </summary>
    public double StartLength => (Entity.Geometry.StartHandle - Entity.Start).Abs();

    public double StartAngle => (Entity.Geometry.StartHandle - Entity.Start).Angle.ConstrainAngle();

    public double V1X => Entity.Geometry.V1.X;

    public double V1Y => Entity.Geometry.V1.Y;

    /// <summary>
    /// This mirrors StartLength, using the end handle's offset from the end point.
    /// </summary>
    public double EndLength => (Entity.Geometry.EndHandle - Entity.End).Abs();

    public double EndAngle => (Entity.Geometry.EndHandle- Entity.End).Angle.ConstrainAngle();


    #endregion
  }
}
