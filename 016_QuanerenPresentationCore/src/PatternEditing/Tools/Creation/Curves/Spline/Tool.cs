/*
 * Builds a spline element from points clicked on the canvas or typed as coordinates in the panel.
 * Committed points collect in _points, and each change rebuilds a preview visual: a polyline while
 * fewer than four points exist, a spline from four onward. The X and Y fields hold a coordinate
 * read in absolute, delta or relative-polar mode against the last committed point, and editing
 * them drives the preview's last handle. Tab commits a typed point, Return accepts, and finishing
 * records an undo step, adds the entity through the pattern manager and clears the list.
 */
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.GeometryBuilders.Curves;
using Quaneren.Presentation.Core.GeometryBuilders.Lines;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Curves.Bezier;
using Quaneren.Presentation.Core.PatternEditing;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Point2d = Quaneren.Core.Geometry.Point2d;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Curves.Spline
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : MultiPointCreationTool
    {
        /// <summary>
        /// View-space position of the last accepted click, compared against new clicks when
        /// snapping is off.
        /// </summary>
        System.Windows.Point _lastClickPoint;
        ToolPanelView _view;
        /// <summary>
        /// Raw field values whose meaning depends on the coordinate mode; null when the field is
        /// empty.
        /// </summary>
        double? _x;
        double? _y;
        CoordinateMode _currentCoordinateMode;
        /// <summary>
        /// Committed points; EnterCreation clears the list and adds the first point, so during
        /// creation it is never empty.
        /// </summary>
        readonly List<Quaneren.Core.Geometry.Point2d> _points = new List<Point2d>();

        public Tool(IToolHost host, Branch branch) : base(host, branch)
        { }

        public override string Name => Resources.SplineCreationTool;

        public override string Description => Resources.SplineCreationToolDescription;

        public override Type ElementType => typeof(Quaneren.Core.Entities.SplineEntity);

        /// <summary>
        /// The panel is created on first read; Focus and UpdateSourcesAndMode use _view directly
        /// and so depend on View having been read first.
        /// </summary>
        public override object View => _view ?? (_view = new ToolPanelView() { DataContext = this });

        public override string ImageName => "Spline";

        /// <summary>
        /// Writes the backing fields rather than the X and Y setters, so only change notifications
        /// are raised and ReviseVisualPoint is not triggered.
        /// </summary>
        void SetPoint(Point2d point)
        {
            _x = point.X;
            _y = point.Y;

            RaisePropertyChanged(() => X);
            RaisePropertyChanged(() => Y);
        }

        public override void Cancel(ProfileData data)
        {
            if (Host.Visuals.SelectedInteractable.Count() == 1)
            {
                SetPoint(GetLastMutationPoint());
            }
            base.Cancel(data);
        }

        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            // Two points 0.002 apart along X, e.g. (10, 5) and (10.002, 5), so the initial visual
            // has a nonzero length.
            yield return InitialCreationPoint;
            yield return InitialCreationPoint + new Point2d(0.002, 0);
        }

        static Quaneren.Core.Entities.Entity MakePolyEntity(Layer layer, IEnumerable<Point2d> points)
        {
            return new PolyEntity(layer, new List<Layer>().AsReadOnly(), points, null, new DynamicEntityCollection().AsReadOnly(), null, -1, null, null, false);
        }

        static Quaneren.Core.Entities.Entity MakeSplineEntity(Layer layer, IEnumerable<Point2d> points)
        {
            return new SplineEntity(layer, new List<Layer>().AsReadOnly(), new Spline2d(points, false), null, new DynamicEntityCollection().AsReadOnly(), null, -1, null, null, false);
        }

        protected override Quaneren.Core.Entities.Entity MakeEntity(object state)
        {
            CoordinateCreationSource source = (CoordinateCreationSource)state;
            // Four or more points give a spline entity; fewer, e.g. three, give a polyline through
            // the same points.
            if (source.Points.Count >= 4)
            {
                return MakeSplineEntity(source.Layer, source.Points);
            }
            return MakePolyEntity(source.Layer, source.Points);
        }

        protected override void EnterCreation(Point2d point)
        {
            base.EnterCreation(point);
            _points.Clear();
            _points.Add(point);
            RaisePropertyChanged(() => PointCount);
            // Each new creation starts in absolute mode regardless of the previous one.
            CurrentCoordinateMode = CoordinateMode.Absolute;
        }

        static Quaneren.Core.Entities.Entity MakeMutatingSplineEntity(Layer layer, IEnumerable<Point2d> points)
        {
            // Appends a point 0.00001 along the end tangent beyond the last committed point, so
            // the preview carries one extra point past the committed ones; the spline End handle
            // used in MutationHandles belongs to this preview.
            List<Point2d> tempPoints = points.ToList();
            Point2d vector = new Spline2d(tempPoints, false).TangentAtEnd() * 0.00001;
            Point2d mutationPoint = tempPoints.Last() + vector;
            tempPoints.Add(mutationPoint);
            return MakeSplineEntity(layer, tempPoints);
        }

        void ReconstructVisual()
        {
            Layer layer = GetLayer();
            // Below four points the preview is a polyline ending at the current mutation point,
            // e.g. three committed points give four vertices; at four or more it is a spline. The
            // threshold must match MakeEntity and MutationHandles.
            Quaneren.Core.Entities.Entity entity = _points.Count < 4 ? 
                MakePolyEntity(layer, _points.Concat(new[] { GetLastMutationPoint() })) : 
                MakeMutatingSplineEntity(layer, _points);
            // The old preview is swapped for the new entity, and Visual now refers to the
            // replacement.
            Visual = Host.ReplaceVisual(Visual, entity, true);
        }

        void AddPoint(Quaneren.Core.Geometry.Point2d canvasPoint)
        {
            _points.Add(canvasPoint);
            LastCreatedPoint = canvasPoint;
            ReconstructVisual();
            RaisePropertyChanged(() => PointCount);
        }

        protected override void ContinueCreation(System.Windows.Point point, Quaneren.Core.Geometry.Point2d canvasPoint)
        {
            // Repeated clicks are dropped: with snapping, when the last point already equals the
            // snap point; without it, when the click lies within one handle width in view units of
            // the previous accepted click.
            if (SnappingScheme != SnappingScheme.None)
            {
                if (_points.Last() == LastCanvasSnapPoint)
                {
                    return;
                }
            }
            else
            {
                if ((point - _lastClickPoint).Length <= GeometryHandle.DefaultSize.Width)
                {
                    return;
                }
            }

            AddPoint(canvasPoint);
            // Updated only for accepted points, so rejected clicks do not move the reference.
            _lastClickPoint = point;
        }

        protected override void ExitCreation(Quaneren.Core.Geometry.Point2d point)
        {
            base.ExitCreation(point);
            // Fewer than two points cannot form an element, so the preview is removed and nothing
            // is added.
            if (_points.Count < 2)
            {
                Host.RemoveVisual(Visual);
                return;
            }

            // Record and Stop bracket the add so the creation is undone as a single step.
            Host.UndoRedo.Record(new[] { Visual });
            Host.PatternManager.Add(GetSource(_points), MakeEntity, AddToHost, true);
            Host.UndoRedo.Stop(Resources.CreatedSplineElement);

            // Clearing Visual makes the next creation build a new preview; the fields then show
            // the current mouse position.
            Visual = null;
            SetPoint(Host.CanvasManager.GetPosition(Host.GetCurrentMousePosition()));
            _points.Clear();
            RaisePropertyChanged(() => PointCount);
        }

        protected override void Create(ProfileData data)
        {
            base.Create(data);
            // Seeds the click reference so the first ContinueCreation has a previous click to
            // compare against.
            _lastClickPoint = Host.ClickedPoint;
        }

        public override void Focus()
        {
            base.Focus();
            _view.XTextBox.Focus();
            if (!IsCreating)
            {
                // Outside creation, focusing the tool clears any selection.
                Host.DeselectAll();
            }
        }

        protected override void TrackPosition(ProfileData data)
        {
            base.TrackPosition(data);
            // While tracking, the fields follow the mouse in absolute coordinates.
            SetPoint(GetLastMutationPoint());
            CurrentCoordinateMode = CoordinateMode.Absolute;
        }

        protected override bool MutateVisual(ProfileData data)
        {
            bool success = base.MutateVisual(data);
            if (success)
            {
                SetPoint(GetLastMutationPoint());
            }
            return success;
        }

        protected override void ConstrainedMutate(ProfileData obj)
        {
            // With fewer than four points the preview is a polyline, so the base constrained
            // behaviour applies; otherwise the move is applied unconstrained.
            if (_points.Count < 4)
            {
                base.ConstrainedMutate(obj);
                return;
            }
            MutateVisual(obj);
        }

        protected override void ConstrainedClick(ProfileData obj)
        {
            var point = Host.ClickedPoint;
            if (IsCreating)
            {
                // Below four points the base class handles the constrained click; from four on,
                // the click is added directly or starts creation.
                if (_points.Count < 4)
                {
                    base.ConstrainedClick(obj);
                    return;
                }
                ContinueCreation(point, Host.CanvasManager.GetPosition(point));
            }
            else
            {
                EnterCreation(Host.CanvasManager.GetPosition(point));
            }
        }

        protected override IEnumerable<GeometryHandle> MutationHandles
        {
            get
            {
                if (Visual == null)
                {
                    yield break;
                }
                // Picks the End handle that matches the kind of preview ReconstructVisual built
                // for the current point count.
                if (_points.Count < 4)
                {
                    yield return Visual.Handles.GetHandle(PolylineHandleProperty.End);
                }
                else
                {
                    yield return Visual.Handles.GetHandle(SplineHandleProperty.End);
                }
            }
        }

        protected override void Deselect(ProfileData data)
        {
            base.Deselect(data);
            if (IsCreating)
            {
                // While creating, deselection moves the preview's mutation point to the clicked
                // position.
                ForceVisualMutation(Host.ClickedPoint);
            }
        }

        protected override void RemoveLastPoint()
        {
            // The first point is never removed, so the list stays non-empty during creation.
            if (_points.Count < 2)
            {
                return;
            }
            _points.RemoveAt(_points.Count - 1);
            ReconstructVisual();
        }

        protected override bool SnapHandle()
        {
            var point = GetLastMutationPoint();
            bool snap = base.SnapHandle();
            SetPoint(point);
            return snap;
        }

        static Quaneren.Core.Geometry.Point2d GetCoordinateModePoint(CoordinateMode mode, Quaneren.Core.Geometry.Point2d point1, Quaneren.Core.Geometry.Point2d point2)
        {
            // Converts a typed pair into a canvas point relative to point1. Delta: last (2, 3)
            // plus typed (1, -1) gives (3, 2). Relative polar: X is a distance and Y an angle
            // applied to the unit X vector, so last (1, 1) with typed (3, 0) gives (4, 1).
            switch (mode)
            {
                case CoordinateMode.Absolute:
                    return point2;
                case CoordinateMode.Delta:
                    return point1 + point2;
                case CoordinateMode.RelativePolar:
                    return point1 + new Point2d(1, 0).Rotate(point2.Y) * point2.X;
                default:
                    throw new NotSupportedException("Coordinate mode not supported.");
            }
        }

        /// <summary>
        /// Inverse of GetCoordinateModePoint: expresses a canvas point as field values for the
        /// given mode relative to start.
        /// </summary>
        void SetCoordinateModePoint(CoordinateMode mode, Quaneren.Core.Geometry.Point2d start, Quaneren.Core.Geometry.Point2d point)
        {
            switch (mode)
            {
                case CoordinateMode.Absolute:
                    SetPoint(point);
                    break;
                case CoordinateMode.Delta:
                    SetPoint(point - start);
                    break;
                case CoordinateMode.RelativePolar:
                    double distance = start.DistanceTo(point);
                    // The floor keeps the division below finite; for a point equal to start, the
                    // ratio is 0 and the angle becomes acos(0), a quarter turn.
                    if (distance < 0.01) distance = 0.01; // fix for getting correct angle
                    // Acos only returns 0 to π, so the angle is negated for a point below start.
                    double angle = Math.Acos((point.X - start.X) / distance);
                    if (point.Y < start.Y) angle = -angle;
                    SetPoint(new Point2d(distance, angle));
                    break;
            }
        }

        void ReviseVisualPoint()
        {
            if (!IsCreating || Visual == null)
            {
                return;
            }
            if (_x == null || _y == null)
            {
                return;
            }

            // The last non-snapping handle is the preview's moving end; it is driven to the typed
            // point only while creating and when both fields hold values.
            Core.VisualModel.GeometryHandle handle = Visual.Handles.Where(VisualModel.Handles.SnappingHandle.IsNot).Last();
            var canvasPoint = GetCoordinateModePoint(_currentCoordinateMode, _points.Last(), 
                new Point2d(_x.Value, _y.Value));
            handle.InvokeVisualMutator(canvasPoint);
        }

        public string X
        {
            get
            {
                if (_x == null)
                {
                    return "";
                }
                return _x.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                // An empty field clears the value without notifying or moving the preview; text
                // that does not parse is ignored and the previous value stays.
                if (string.IsNullOrEmpty(value))
                {
                    _x = null;
                    return;
                }

                double result;
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _x = result;
                    RaisePropertyChanged(() => X);
                    ReviseVisualPoint();
                }
            }
        }

        public string Y
        {
            get
            {
                if (_y == null)
                {
                    return "";
                }
                return _y.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _y = null;
                    return;
                }

                double result;
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    // In polar mode Y is an angle, so it passes through ConstrainAngle before
                    // being stored.
                    _y = IsPolarMode ? result.ConstrainAngle(true) : result;
                    RaisePropertyChanged(() => Y);
                    ReviseVisualPoint();
                }
            }
        }

        /// <summary>
        /// Reports the first empty field in a message box and returns null so callers stop.
        /// </summary>
        Point2d? GetPoint()
        {
            if (_x == null)
            {
                UniformMessageBox.ShowError(Resources.InvalidXAxis, MessageBoxButton.OK);
                return null;
            }
            if (_y == null)
            {
                UniformMessageBox.ShowError(Resources.InvalidYAxis, MessageBoxButton.OK);
                return null;
            }
            return new Point2d(_x.Value, _y.Value);
        }

        void UpdateXPropertySource()
        {
            // Pushes the text box's current text into the X setter so the value is up to date
            // before it is read.
            BindingExpression expression = _view.XTextBox.GetBindingExpression(TextBox.TextProperty);
            if (expression == null)
            {
                return;
            }
            expression.UpdateSource();
        }

        void UpdateYPropertySource()
        {
            BindingExpression expression = _view.YTextBox.GetBindingExpression(TextBox.TextProperty);
            if (expression == null)
            {
                return;
            }
            expression.UpdateSource();
        }

        void UpdateSourcesAndMode()
        {
            // With Shift held (Shift+Tab) no value is committed.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                return;
            }
            
            // Tab from the X field only commits X; tabbing out of Y commits the whole point.
            if (_view.XTextBox.IsFocused)
            {
                UpdateXPropertySource();
            }
            else if (_view.YTextBox.IsFocused)
            {
                // Outside creation, the typed pair is used directly as the first point and starts
                // a new creation.
                if (!IsCreating)
                {
                    UpdateYPropertySource();
                    Point2d? point = GetPoint();
                    if (point == null)
                    {
                        return;
                    }
                    EnterCreation(point.Value);
                }
                else if (_view.YTextBox.IsFocused && IsCreating)
                {
                    UpdateYPropertySource();
                    Point2d? point = GetPoint();
                    if (point == null)
                    {
                        return;
                    }
                    // During creation the typed pair is read in the current mode; a result within
                    // 0.011 of the last point, e.g. delta (0, 0), finishes the element, otherwise
                    // it is added as a new point.
                    LastCanvasPoint = GetCoordinateModePoint(_currentCoordinateMode, _points.Last(), point.Value);
                    if (LastCanvasPoint.IsWithinCircle(_points.Last(), 0.011))
                    {
                        ExitCreation(LastCanvasPoint);
                    }
                    else
                    {
                        ContinueCreation(Host.CanvasManager.GetViewPosition(LastCanvasPoint), LastCanvasPoint);
                    }
                }
            }
        }

        public CoordinateMode CurrentCoordinateMode
        {
            get
            {
                return _currentCoordinateMode;
            }
            set
            {
                // Changing mode keeps the same canvas point and re-expresses the fields. With last
                // point (2, 1) and absolute (5, 5), delta gives (3, 4) and polar gives distance 5
                // and angle acos(0.6), about 0.927.
                CoordinateMode old = _currentCoordinateMode;
                Set(() => CurrentCoordinateMode, ref _currentCoordinateMode, value);
                RaisePropertyChanged(() => IsPolarMode);
                if (_points.Any() && _x != null && _y != null)
                {
                    Point2d lastPoint = _points.Last();
                    Point2d point = GetCoordinateModePoint(old, lastPoint, new Point2d(_x.Value, _y.Value));
                    SetCoordinateModePoint(value, lastPoint, point);
                }
                ReviseVisualPoint();
            }
        }

        public bool IsPolarMode
        {
            get
            {
                return _currentCoordinateMode == CoordinateMode.RelativePolar;
            }
        }

        protected override void KeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Tab is not marked handled, so focus still moves between the fields after the
                // commit.
                case Key.Escape:
                    Cancel(null);
                    e.Handled = true;
                    break;
                case Key.Tab:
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
                case Key.P:
                case Key.R:
                    CurrentCoordinateMode = CoordinateMode.RelativePolar;
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        public int PointCount
        {
            get
            {
                return _points.Count;
            }
        }

        protected override void OnCloseRequested(CloseToolEventArgs e)
        {
            // The request is always forwarded with a new argument built from true, whatever e
            // contains.
            base.OnCloseRequested(new CloseToolEventArgs(true));
        }

        protected override bool CanAccept()
        {
            return IsCreating;
        }

        protected override void Accept()
        {
            Point2d? point = GetPoint();
            if (point == null || !IsCreating)
            {
                return;
            }

            // The final typed point is added unless it lies within 0.011 of the last point, which
            // avoids a duplicate end point; creation then finishes at that position.
            var point2 = GetCoordinateModePoint(_currentCoordinateMode, _points.Last(), point.Value);
            if (!_points.Last().IsWithinCircle(point2, 0.011))
            {
                _points.Add(point2);
            }
            ExitCreation(point2);
        }
    }
}
