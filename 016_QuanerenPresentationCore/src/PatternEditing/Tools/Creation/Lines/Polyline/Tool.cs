/*
 * Builds a polyline entity vertex by vertex, either from pointer clicks routed through the base
 * multi-point creation flow or from X and Y values typed into the tool panel. Committed vertices
 * live in _points, and each change rebuilds a preview visual whose trailing handle follows the
 * pointer or the typed values. Typed pairs are read in one of three coordinate modes (absolute,
 * delta from the last vertex, or length and angle from it), and switching modes converts the
 * current values so they keep naming the same position. Finishing with fewer than two vertices
 * discards the preview; otherwise the entity is added to the pattern inside an undo step.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable IDE0060 // Unused parameters
// ReSharper disable once CheckNamespace
namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Lines.Polyline {
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Globalization;
  using System.Linq;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Input;

  using Quaneren.Core;
  using Quaneren.Core.Entities;
  using Quaneren.Core.Geometry;
  using Quaneren.Core.Mathematics;

  using Quaneren.Presentation.Core.Controls;
  using Quaneren.Presentation.Core.Inputs;
  using Quaneren.Presentation.Core.PatternEditing.DataSources;
  using Quaneren.Presentation.Core.Properties;
  using Quaneren.Presentation.Core.VisualModel;
  using Quaneren.Presentation.Core.VisualModel.Handles;

  /// <summary>
  /// Provides means for creating a polyline from keyboard entry or pointer pressing.
  /// </summary>
  [Obfuscation(Exclude = true)]
  public sealed class Tool : MultiPointCreationTool {
  #region Private Fields
    /// <summary>
    /// Committed vertices in canvas coordinates; the preview appends one trailing point after them.
    /// </summary>
    private readonly List<Point2d> _points = new List<Point2d>();
    /// <summary>
    /// View position of the last accepted click, used to reject clicks that land too close when
    /// snapping is off.
    /// </summary>
    private Point _lastClickPoint;
    private ToolPanelView _view;

    /// <summary>
    /// Typed coordinates, where null means the box is empty; in polar mode X is a length and Y an
    /// angle.
    /// </summary>
    private double? _x;
    private double? _y;
    private CoordinateMode _currentCoordinateMode;
  #endregion Private Fields
  #region Public Constructors
    public Tool(IToolHost host, Branch branch) : base(host, branch) { }
  #endregion Public Constructors
  #region Public Properties
    public override string Name => Resources.PolylineCreationTool;

    public override string Description => Resources.PolylineCreationToolDescription;

    public override System.Type ElementType => typeof(PolyEntity);

    /// <summary>
    /// The view is created on first read and bound to this tool; Focus and the UpdateSources
    /// helpers dereference _view, so they rely on this getter having run first.
    /// </summary>
    public override object View {
      get {
        // ReSharper disable once ConvertIfStatementToReturnStatement
        if (_view is null)
          _view = new ToolPanelView { DataContext = this };

        return _view;
      }
    }

    public override string ImageName => "Polyline";
  #endregion Public Properties
  #region Private Methods
    /// <summary>
    /// Stores both coordinates and notifies the bound text boxes, which echoes a pointer or
    /// converted position into the panel.
    /// </summary>
    private void SetPoint(Point2d point) {
      _x = point.X;
      _y = point.Y;

      RaisePropertyChanged(() => X);
      RaisePropertyChanged(() => Y);
    }

    /// <summary>
    /// With exactly one selected interactable, the panel is refreshed with the current mutation
    /// point before the base cancel runs.
    /// </summary>
    public override void Cancel(ProfileData data) {
      if (Host.Visuals.SelectedInteractable.Count() == 1)
        SetPoint(GetLastMutationPoint());

      base.Cancel(data);
    }

    /// <summary>
    /// Seeds the initial visual with two distinct points 0.002 apart along X.
    /// </summary>
    protected override
    IEnumerable<Point2d>    GetCreationPoints() {
      yield return InitialCreationPoint;
      yield return InitialCreationPoint + new Point2d(.002, .0);
    }

    protected override
    Entity                  MakeEntity(object state) {
      // state must be a CoordinateCreationSource or the cast throws; only the layer and points are
      // carried over, and the remaining entity parts are empty or null.
      var source = (CoordinateCreationSource)state;

      return new PolyEntity(source.Layer, new List<Layer>().AsReadOnly(), source.Points, null, new DynamicEntityCollection().AsReadOnly(), null, -1, null, null, false);
    }

    /// <summary>
    /// Restarts the vertex list at point, resets to absolute mode and records the view position
    /// used by the too-close test.
    /// </summary>
    protected override void EnterCreation(Point2d point) {
      base.EnterCreation(point);

      _points.Clear();
      _points.Add(point);

      RaisePropertyChanged(() => PointNumber);

      CurrentCoordinateMode = CoordinateMode.Absolute;
      _lastClickPoint       = Host.CanvasManager.GetViewPosition(point);
    }

    /// <summary>
    /// The preview is the committed vertices plus nextPoint shifted 0.001 in X, so when nextPoint
    /// equals the last vertex, as AddPoint and RemoveLastPoint pass it, the trailing point stays
    /// distinct: vertices (0,0),(5,0) give a preview ending at (5.001,0). The whole visual is
    /// replaced, not edited.
    /// </summary>
    private void ReconstructVisual(Point2d nextPoint) {
      var points = 
        _points.Concat(new[] { nextPoint + new Point2d(.001, 0) })
          .ToList().AsReadOnly();

      var setup = new CoordinateCreationSource(null, GetLayer(), points, CoordinateMode.Absolute);

      Visual = Host.ReplaceVisual(Visual, MakeEntity(setup), true);
    }

    private void AddPoint(Point2d canvasPoint) {
      _points.Add(canvasPoint);
      LastCreatedPoint = canvasPoint;

      RaisePropertyChanged(() => PointNumber);

      ReconstructVisual(canvasPoint);
    }

    /// <summary>
    /// Without snapping, a click within one handle width (view units) of the last accepted click is
    /// ignored; with snapping, it is ignored when the snap point lies within 0.011 canvas units of
    /// the last vertex. Only accepted clicks move _lastClickPoint.
    /// </summary>
    protected override void ContinueCreation(Point point, Point2d canvasPoint) {
      bool tooClose =
        SnappingScheme is Quaneren.Presentation.Core.PatternEditing.Tools.SnappingScheme.None
          ? (point - _lastClickPoint).Length <= GeometryHandle.DefaultSize.Width
          : _points.Last().IsWithinCircle(LastCanvasSnapPoint, .011);

      if (tooClose)
        return;

      AddPoint(canvasPoint);

      _lastClickPoint = point;
    }

    /// <summary>
    /// After a successful add, the preview reference is dropped, the panel shows the pointer's
    /// canvas position and the vertex list is cleared for the next polyline.
    /// </summary>
    protected override void ExitCreation(Point2d point) {
      base.ExitCreation(point);

      if (_points.Count < 2) {
        Host.RemoveVisual(Visual);

        return;
      }

      // Record and Stop bracket the pattern add so it becomes one undo step.
      Host.UndoRedo.Record(new[] { Visual });
      Host.PatternManager.Add(GetSource(_points), MakeEntity, AddToHost, true);
      Host.UndoRedo.Stop(Resources.CreatedPolylineElement);

      Visual = default;

      SetPoint(Host.CanvasManager.GetPosition(Host.GetCurrentMousePosition()));

      _points.Clear();
      RaisePropertyChanged(() => PointNumber);
    }

    protected override void Create(ProfileData data) {
      base.Create(data);

      // Seeds the click-distance test with the host's clicked point.
      _lastClickPoint = Host.ClickedPoint;
    }

    public override void Focus() {
      base.Focus();

      // ReSharper disable once PossibleNullReferenceException
      _view.XTextBox.Focus();

      // Keyboard focus always moves to the X box; the selection is cleared only when no polyline
      // is in progress.
      if (false == IsCreating) Host.DeselectAll();
    }

    protected override void TrackPosition(ProfileData data) {
      base.TrackPosition(data);

      // After tracking, the panel shows the pointer's absolute position, so the mode is reset to
      // absolute to match.
      SetPoint(GetLastMutationPoint());
      CurrentCoordinateMode = CoordinateMode.Absolute;
    }

    protected override bool MutateVisual(ProfileData data) {
      bool res = base.MutateVisual(data);

      if (res) SetPoint(GetLastMutationPoint());

      return res;
    }

    /// <summary>
    /// Only the last non-snapping handle of the preview is exposed, which is the trailing point
    /// that follows the pointer.
    /// </summary>
    protected override IEnumerable<GeometryHandle> MutationHandles {
      get {
        if (Visual is null)
          yield break;

        yield return Visual.Handles.Where(SnappingHandle.IsNot).Last();
      }
    }

    protected override void Deselect(ProfileData data) {
      base.Deselect(data);

      // ReSharper disable once InvertIf
      if (IsCreating) ForceVisualMutation(Host.ClickedPoint);
    }

    /// <summary>
    /// The start vertex is never removed; the preview is rebuilt ending at the new last vertex.
    /// </summary>
    protected override void RemoveLastPoint() {
      if (_points.Count < 2)
        return;

      _points.RemoveAt(_points.Count - 1);
      ReconstructVisual(_points.Last());
    }

    /// <summary>
    /// The mutation point is captured before the base snap and written back afterwards, so the
    /// panel keeps showing the pre-snap position.
    /// </summary>
    protected override bool SnapHandle() {
      Point2d props = GetLastMutationPoint();

      bool ret = base.SnapHandle();

      SetPoint(props);

      return ret;
    }

    /// <summary>
    /// Turns a typed pair into a canvas point relative to point1; with last vertex (2,3), delta
    /// (1,1) gives (3,4) and polar (4,0) gives (6,3).
    /// </summary>
    private static Point2d GetCoordinateModePoint(CoordinateMode mode, Point2d point1, Point2d point2) {
      switch (mode) {
        case CoordinateMode.Absolute:
          return point2;

        case CoordinateMode.Delta:
          return point1 + point2;

        case CoordinateMode.RelativePolar:
          return point1 + new Point2d(1.0, 0).Rotate(point2.Y) * point2.X;

        default: throw new System.NotSupportedException("Coordinate mode not supported.");
      }
    }

    /// <summary>
    /// Inverse of GetCoordinateModePoint: writes panel values that reproduce point from start. The
    /// polar length is floored at 0.01, so a point on start yields (0.01, 0); an unlisted mode
    /// leaves the values unchanged.
    /// </summary>
    private void SetCoordinateModePoint(CoordinateMode mode, Point2d start, Point2d point) {
      switch (mode) {
        case CoordinateMode.Absolute: SetPoint(point); break;

        case CoordinateMode.Delta: SetPoint(point - start); break;

        case CoordinateMode.RelativePolar: {
          double length = start.DistanceTo(point);
          if (length < .01)
            length = .01;

          double angle = System.Math.Atan2(point.Y - start.Y, point.X - start.X);

          SetPoint(new Point2d(length, angle));
        } break;
      }
    }

    /// <summary>
    /// Moves the preview's trailing handle to the typed position, but only during creation with a
    /// visual and both values present.
    /// </summary>
    private void ReviseVisualPoint() {
      if (!IsCreating|| Visual is null || !_x.HasValue|| !_y.HasValue)
        return;

      var handle = Visual.Handles.Where(SnappingHandle.IsNot).Last();
      var mouse  = GetCoordinateModePoint(_currentCoordinateMode, _points.Last(), new Point2d(_x.Value, _y.Value));

      handle.InvokeVisualMutator(mouse);
    }
  #endregion Private Methods
  #region Public Properties
    /// <summary>
    /// One-based number of the vertex currently being entered.
    /// </summary>
    public int      PointNumber => _points.Count + 1;

    public string   X {
      get => _x.HasValue ? _x.Value.ToString(CultureInfo.InvariantCulture) : "";

      set {
        // An empty box clears the value without notifying or moving the preview; unparsable text
        // keeps the previous value. Parsing uses the invariant culture, so the decimal separator
        // is a period.
        if (string.IsNullOrEmpty(value)) {
          _x = null;

          return;
        }

        if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double x)) {
          _x = x;

          RaisePropertyChanged(() => X);

          ReviseVisualPoint();
        }
      }
    }

    public string   Y {
      get => _y.HasValue ? _y.Value.ToString(CultureInfo.InvariantCulture) : "";

      set {
        if (string.IsNullOrEmpty(value)) {
          _y = null;

          return;
        }

        if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double y)) {
          // In polar mode the angle passes through ConstrainAngle(true) before it is stored.
          _y = IsPolarMode ? y.ConstrainAngle(true) : y;

          RaisePropertyChanged(() => Y);

          ReviseVisualPoint();
        }
      }
    }

    public CoordinateMode CurrentCoordinateMode {
      get => _currentCoordinateMode;
      set {
        // The old mode is needed to recover the target position: typed (5,3) in absolute mode with
        // last vertex (2,3) becomes (3,0) in delta mode and (3,0) in polar mode.
        var prev = _currentCoordinateMode;

        Set(() => CurrentCoordinateMode, ref _currentCoordinateMode, value);
        RaisePropertyChanged(() => IsPolarMode);

        if (_points.Any() && _x.HasValue && _y.HasValue) {
          var start = _points.Last();
          var mouse = GetCoordinateModePoint(prev, start, new Point2d(_x.Value, _y.Value));

          SetCoordinateModePoint(value, start, mouse);
        }

        ReviseVisualPoint();
      }
    }

    public bool IsPolarMode => _currentCoordinateMode is CoordinateMode.RelativePolar;

  #endregion Public Properties
  #region Private Methods
    /// <summary>
    /// Shows an error for the first missing coordinate and returns null.
    /// </summary>
    private Point2d? GetPoint() {
      if (false == _x.HasValue) {
        UniformMessageBox.ShowError(Resources.InvalidXAxis, MessageBoxButton.OK);

        return default;
      }

      if (false == _y.HasValue) {
        UniformMessageBox.ShowError(Resources.InvalidYAxis, MessageBoxButton.OK);

        return default;
      }

      return new Point2d(_x.Value, _y.Value);
    }

    /// <summary>
    /// Pushes the box's current text through its binding into X or Y before the values are read.
    /// </summary>
    private void UpdateXPropertySource() => (_view.XTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty))?.UpdateSource();

    private void UpdateYPropertySource() => (_view.YTextBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty))?.UpdateSource();

    /// <summary>
    /// Runs on Tab; Shift+Tab does nothing. In the X box only X is committed. In the Y box a
    /// polyline starts at the typed point if none is in progress; otherwise the point is converted
    /// by the current mode and either finishes the polyline, when within 0.011 of the last vertex,
    /// or is added as a vertex.
    /// </summary>
    private void UpdateSourcesAndMode() {
      if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        return;

      if (_view.XTextBox.IsFocused) {
        UpdateXPropertySource();

        return;
      }

      if (_view.YTextBox.IsFocused) {
        if (false == IsCreating) {
          UpdateYPropertySource();

          var point = GetPoint();
          if (point is null)
            return;

          EnterCreation(point.Value);
        }
        else if (_view.YTextBox.IsFocused && IsCreating) {
          UpdateYPropertySource();

          var point = GetPoint();
          if (point is null)
            return;

          LastCanvasPoint = GetCoordinateModePoint(_currentCoordinateMode, _points.Last(), point.Value);

          if (LastCanvasPoint.IsWithinCircle(_points.Last(), .011)) {
            ExitCreation(LastCanvasPoint);

            return;
          }

          // The view position is passed so ContinueCreation's click-distance test still applies to
          // typed points.
          ContinueCreation(Host.CanvasManager.GetViewPosition(LastCanvasPoint), LastCanvasPoint);
        }
      }
    }
  #endregion Private Methods
  #region Protected Methods

    protected override void KeyDown(KeyEventArgs e) {
      switch (e.Key) {
        case Key.Escape:
          Cancel(default);
          e.Handled = true;

          break;

        case Key.Tab:
          // Tab is left unhandled so the focus still moves on.
          UpdateSourcesAndMode();

          break;

        case Key.Return:
          Accept();
          e.Handled = true;

          break;

        case Key.A:
          CurrentCoordinateMode = CoordinateMode.Absolute;
          e.Handled = true;

          break;

        case Key.D:
          CurrentCoordinateMode = CoordinateMode.Delta;
          e.Handled = true;

          break;
        
        case Key.P: case Key.R:
          CurrentCoordinateMode = CoordinateMode.RelativePolar;
          e.Handled = true;

          break;
      }
    }

    /// <summary>
    /// Any close request is forwarded with a true flag; the incoming arguments are discarded.
    /// </summary>
    protected override void OnCloseRequested(CloseToolEventArgs e) => base.OnCloseRequested(new CloseToolEventArgs(true));

    protected override bool CanAccept() => IsCreating;

    /// <summary>
    /// Requires valid typed values and a polyline in progress; the typed point is added unless it
    /// lies within 0.011 of the last vertex, then creation finishes.
    /// </summary>
    protected override void Accept() {
      var point = GetPoint();
      if (point is null || false == IsCreating)
        return;

      var p = GetCoordinateModePoint(_currentCoordinateMode, _points.Last(), point.Value);

      if (!_points.Last().IsWithinCircle(p, .011))
        _points.Add(p);

      ExitCreation(p);
    }
  #endregion Protected Methods
  }
}
