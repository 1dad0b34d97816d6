/*
 * Edits one segment of a spline at a time: the segment between control point PrimaryIndex and the
 * next one. The segment is shown as start and end coordinates, a delta, a length and an angle.
 * Setting PrimaryIndex, or a change of length units, runs UpdateProperties. That method copies the
 * values from the entity into fields, rebuilds preview handles and raises a property change. Each
 * setter routes through an undo-recorded Replace on the pattern manager. It passes a state object
 * carrying a 0-based control-point index, plus a factory that builds a new spline from the edited
 * control points.
 */
using System;
using System.Linq;
using System.Reflection;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.VisualModel;
using Point2d = Quaneren.Core.Geometry.Point2d;
using Quaneren.Presentation.Core.Converters;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Spline
{
  using Properties = Quaneren.Presentation.Core.Properties;

  [Obfuscation(Exclude = true, StripAfterObfuscation = true)]
  public sealed class SplineGeometry : Geometry
  {
    #region Constructors

    public SplineGeometry(IToolHost host, EntityVisual visual, Geometry previousGeometry) : base(host, visual) {
      // Check if a geometry from a property transfer was provided
      if (previousGeometry is SplineGeometry splineGeometry) {
        // The presenter had a geometry of the same type as ours. Use its index, for consistency.
        PrimaryIndex = Math.Min(splineGeometry.PrimaryIndex, MaximumIndex);
      }
      else {
        // Start at the second point (the start point is a shared point with the previous element)
        PrimaryIndex = 1;
      }

      if (previousGeometry != null) {
        // Copied after PrimaryIndex is set, so the UpdateProperties run by that setter used this
        // instance's own preview setting.
        PreviewEnabled = previousGeometry.PreviewEnabled;
      }
    }

    #endregion

    #region Protected Methods

    protected override void BuildPreviewHandles() {
      Point2d[] controlPoints = ((SplineEntity)Visual.Entity).ControlPoints.ToArray();
      // PrimaryIndex and SecondaryIndex are 1-based, so subtracting one gives the positions used
      // for both the control points and the visual's handles.
      Point2d primaryPoint = controlPoints[PrimaryIndex - 1];
      Point2d secondaryHandlePoint = controlPoints[SecondaryIndex - 1];
      GeometryHandle primaryHandle = Visual.Handles[PrimaryIndex - 1];
      GeometryHandle secondaryHandle = Visual.Handles[SecondaryIndex - 1];

      // The primary preview handle is added with 1 and the secondary with 0.5 as the second
      // argument. Each is attached to the geometry handle at the same position.
      primaryHandle.AttachHandles(AddPreviewHandle(primaryPoint, 1));
      secondaryHandle.AttachHandles(AddPreviewHandle(secondaryHandlePoint, 0.5));
    }

    #endregion

    #region Private Methods

    private void UpdateProperties() {
      Point2d[] controlPoints = ((SplineEntity)Visual.Entity).ControlPoints.ToArray();
      Point2d start = controlPoints[PrimaryIndex - 1];
      Point2d end = controlPoints[SecondaryIndex - 1];
      // For example, start (1, 1) and end (4, 5) give delta (3, 4) and length 5.
      Point2d delta = end - start;

      _startX = start.X;
      _startY = start.Y;
      _endX = end.X;
      _endY = end.Y;
      _deltaX = delta.X;
      _deltaY = delta.Y;
      _length = delta.Abs();
      _angle = delta.Angle.ConstrainAngle(true);

      // Old preview handles are cleared on every refresh, so with preview off none remain even
      // though BuildPreviewHandles is skipped.
      ClearPreviewHandles();

      if (PreviewEnabled) {
        BuildPreviewHandles();
      }

      RaisePropertyChanged();
    }

    protected override void SettingsSource_LengthUnitsChanged(object sender, EventArgs e) {
      // Refreshes the cached values and raises the property change so bindings reread them after a
      // units change.
      UpdateProperties();
    }

    #endregion

    #region Public Methods

    public override void SelectPoint(GeometryHandle handle) {
      // A missing handle, or one with PointIndex -1, resets to the first segment. The PrimaryIndex
      // setter itself runs UpdateProperties before the return.
      if (handle == null || handle.PointIndex == -1) {
        PrimaryIndex = 1;
        return;
      }
      else {
        // An End handle becomes the segment's end point, and any other type becomes its start.
        // PointIndex 3 of type End gives PrimaryIndex 3 (points 2 to 3); otherwise it gives
        // PrimaryIndex 4 (points 3 to 4).
        PrimaryIndex = handle.PointType == GeometryPointType.End ? handle.PointIndex : handle.PointIndex + 1;
      }

      UpdateProperties();
    }

    #endregion

    #region Values

    private int _primaryIndex;

    public int PrimaryIndex {
      get { return _primaryIndex; }
      set {
        Set(() => PrimaryIndex, ref _primaryIndex, value);
        // Runs regardless of what Set does, so assigning the same index still refreshes fields and
        // handles.
        UpdateProperties();
      }
    }

    public int SecondaryIndex {
      get { return PrimaryIndex + 1; }
    }

    public int MaximumIndex {
      // The last valid PrimaryIndex, since SecondaryIndex minus one must still address a control
      // point.
      get { return ((SplineEntity)Visual.Entity).Geometry.GetControlPointCount() - 1; }
    }
    private void ShowLengthWarning() {
      // The 0.01 minimum is a native length, converted to the current display units and formatted
      // like other lengths.
      var minLengthString = Host.EditingSource.SettingsSource.LengthConverter.FromNative(0.01).ToString(LengthUnitsConverter.GetFormat());
      UniformMessageBox.ShowError(string.Format("A segment length less than {0} {1} is not allowed.", minLengthString, (Host.EditingSource.SettingsSource as IPresentationUnitSettings).LengthUnitsLabel), System.Windows.MessageBoxButton.OK);
    }
    private static Entity MakeEntityWithPoint(object state) {
      IndexedPointSource source = (IndexedPointSource)state;
      SplineEntity entity = (SplineEntity)source.Visual.Entity;
      var controlPoints = entity.ControlPoints.ToList();
      // source.Index is already 0-based, converted by SetPointAtIndex.
      controlPoints[source.Index] = source.Point;
      // Splines of four or fewer points are kept as edited. Longer ones drop any point within 0.01
      // of an earlier one.
      if (controlPoints.Count > 4) {
        // remove any duplicates due to coincident control points for the start and end
        controlPoints = controlPoints.Distinct(new Point2dComparer(new PositiveDouble(0.01))).ToList();
      }
      return entity.WithGeometry(new Spline2d(controlPoints, entity.IsClosed));
    }

    private void SetPointAtIndex(double x, double y, int index, Func<object, Entity> makeFunction) {
      // The 1-based index becomes 0-based here, and every change goes under the spline seam undo
      // header.
      IndexedPointSource source = new IndexedPointSource(Visual, new Point2d(x, y), index - 1);
      Host.UndoRedo.Record();
      Host.PatternManager.Replace(Visual.Entity, source, makeFunction, AddToHost);
      Host.UndoRedo.Stop(Properties.Resources.ChangedSplineSeamUndoHeader);
    }


    private void ChangeStartX(double x) {
      // Passes the cached Y so only the X coordinate of the start point moves.
      SetPointAtIndex(x, _startY, PrimaryIndex, MakeEntityWithPoint);
    }

    private double _startX;

    public double StartX {
      get { return _startX; }
      set {
        ChangeStartX(value);
      }
    }

    private void ChangeStartY(double y) {
      SetPointAtIndex(_startX, y, PrimaryIndex, MakeEntityWithPoint);
    }

    private double _startY;

    public double StartY {
      get { return _startY; }
      set { ChangeStartY(value); }
    }

    private void ChangeEndX(double x) {
      // End edits target SecondaryIndex, which becomes position PrimaryIndex once made 0-based.
      SetPointAtIndex(x, _endY, SecondaryIndex, MakeEntityWithPoint);
    }

    private double _endX;

    public double EndX {
      get { return _endX; }
      set {
        ChangeEndX(value);
      }
    }

    private void ChangeEndY(double y) {
      SetPointAtIndex(_endX, y, SecondaryIndex, MakeEntityWithPoint);
    }

    private double _endY;

    public double EndY {
      get { return _endY; }
      set {
        ChangeEndY(value);
      }
    }


    private Entity MakeEntityWithDelta(object state) {
      IndexedPointSource source = (IndexedPointSource)state;
      SplineEntity entity = (SplineEntity)source.Visual.Entity;
      var controlPoints = entity.ControlPoints.ToList();
      // Here the source's Point is a delta, not a position; the segment's end is rebuilt as start
      // plus delta.
      var deltaValue = source.Point;

      // Prevent deltas of 0, which cause Infinity values and collapse the spline into a line.
      if (deltaValue.Abs() < 0.02) {
        // Use the difference between the two points.
        deltaValue = (controlPoints[source.Index + 1] - controlPoints[source.Index]).Unit() * 0.02;
      }

      // For example, start (0, 0), end (3, 4) and a requested delta (0, 0.01): the delta is
      // shorter than 0.02, so it becomes the unit of (3, 4) times 0.02, giving (0.012, 0.016), and
      // the end moves there.
      controlPoints[source.Index + 1] = controlPoints[source.Index] + deltaValue;
      return entity.WithGeometry(new Spline2d(controlPoints, entity.IsClosed));
    }
    private void ChangeDeltaX(double x) {
      // Deltas pass PrimaryIndex, so in the factory Index is the segment's start point and Index +
      // 1 its end.
      SetPointAtIndex(x, _deltaY, PrimaryIndex, MakeEntityWithDelta);
    }

    private double _deltaX;

    public double DeltaX {
      get { return _deltaX; }
      set {
        ChangeDeltaX(value);
      }
    }

    private void ChangeDeltaY(double y) {
      SetPointAtIndex(_deltaX, y, PrimaryIndex, MakeEntityWithDelta);
    }

    private double _deltaY;

    public double DeltaY {
      get { return _deltaY; }
      set {
        ChangeDeltaY(value);
      }
    }

    private Entity MakeChangedLengthEntity(object state) {
      IndexedValueSource<double> source = (IndexedValueSource<double>)state;
      SplineEntity entity = (SplineEntity)source.Visual.Entity;
      var controlPoints = entity.ControlPoints.ToArray();

      Point2d separation = controlPoints[source.Index];
      Point2d difference = controlPoints[source.Index + 1] - separation;

      // Scales the existing direction to the requested length. Start (0, 0), end (3, 4) and length
      // 10 give a factor of 2 and a new end of (6, 8).
      double speedAdjusted = source.Value / difference.Abs();

      controlPoints[source.Index + 1] = controlPoints[source.Index] + difference * speedAdjusted;

      return entity.WithGeometry(new Spline2d(controlPoints, entity.IsClosed));
    }
    private void ChangeLength(double length) {
      IndexedValueSource<double> source = new IndexedValueSource<double>(Visual, length, PrimaryIndex-1);
      Host.UndoRedo.Record();
      Host.PatternManager.Replace(Visual.Entity, source, MakeChangedLengthEntity, AddToHost);
      Host.UndoRedo.Stop(Properties.Resources.ChangedSplineSeamUndoHeader);
    }

    private double _length;

    public double Length {
      get { return _length; }
      set {
        // Lengths below 0.02 are raised to 0.02 before the factory runs.
        ChangeLength(Math.Max(0.02, value));
      }
    }

    private static Entity MakeEntityWithAngle(object state) {
      IndexedValueSource<double> source = (IndexedValueSource<double>)state;
      SplineEntity entity = (SplineEntity)source.Visual.Entity;
      var controlPoints = entity.ControlPoints.ToArray();

      Point2d separation = controlPoints[source.Index];
      Point2d difference = controlPoints[source.Index + 1] - separation;

      // The rotation amount is the gap between the requested direction and the current one, so
      // rotating the end about the start aims the segment at the requested angle.
      double angle = source.Value - difference.Angle;

      Point2d origin = controlPoints[source.Index];
      Point2d current = controlPoints[source.Index + 1];

      controlPoints[source.Index + 1] = current.RotateAbout(origin, angle);
      return entity.WithGeometry(new Spline2d(controlPoints, entity.IsClosed));
    }
    private void ChangeAngle(double angle) {
      // The angle is constrained before it goes into the source, so MakeEntityWithAngle always
      // receives the normalized form.
      IndexedValueSource<double> source = new IndexedValueSource<double>(Visual, angle.ConstrainAngle(true), PrimaryIndex - 1);
      Host.UndoRedo.Record();
      Host.PatternManager.Replace(Visual.Entity, source, MakeEntityWithAngle, AddToHost);
      Host.UndoRedo.Stop(Properties.Resources.ChangedSplineSeamUndoHeader);
    }

    private double _angle;

    public double Angle {
      get { return _angle; }
      set { ChangeAngle(value); }
    }

    #endregion
  }
}
