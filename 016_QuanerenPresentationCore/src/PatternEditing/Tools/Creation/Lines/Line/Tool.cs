/*
 * Drives a line-drawing tool whose start and end points come from the mouse, snapping, or
 * coordinates typed into its panel. Four nullable fields back the StartX, StartY, EndX and EndY
 * string properties. The end pair is read in the current coordinate mode: an absolute point, an
 * offset from the start, or a (distance, angle) pair. Committing StartY while idle calls
 * EnterCreation, and typed end values move the visual's end handle. Accept (Return) calls
 * ExitCreation, which rejects too-short lines, records undo and adds a LineEntity that MakeEntity
 * builds from a CoordinateCreationSource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Presentation.Core.GeometryBuilders.Lines;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Lines.Line;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Lines.Line
{
    [Obfuscation(Exclude = true)]
    public class Tool : CreationTool
    {
        /// <summary>
        /// Created lazily by View with this tool as DataContext. Focus and Navigate reach its text
        /// boxes, so they assume View has already been read.
        /// </summary>
        private ToolPanelView _view;
        /// <summary>
        /// A null coordinate means its text box is blank. The getter then returns "", and
        /// GetStartPoint or GetEndPoint will not build a point from it.
        /// </summary>
        private double? _startX;
        private double? _startY;
        /// <summary>
        /// End values are in the units of _currentCoordinateMode, not always canvas coordinates; in
        /// RelativePolar, _endX is a distance and _endY an angle.
        /// </summary>
        private double? _endX;
        private double? _endY;
        private CoordinateMode _currentCoordinateMode = CoordinateMode.Absolute;

        /// <summary>
        /// ExitCreation compares the line length against this and ignores lines shorter than 0.01.
        /// </summary>
        private static readonly PositiveDouble MinimumLineLength = new PositiveDouble(0.01);

        public Tool(IToolHost host, Branch branch) : base(host, branch)
        {
        }

        public override string Name => Resources.LineCreationTool;

        public override string Description =>
            Resources.LineCreationToolDescription;

        public override Type ElementType => typeof(LineEntity);

        public override object View => 
            _view ?? (_view = new ToolPanelView { DataContext = this });

        public override string ImageName => "Line";

        /// <summary>
        /// With exactly one selected interactable, the start fields are reset to the last mutation
        /// point and the end fields cleared before the base cancel runs.
        /// </summary>
        public override void Cancel(ProfileData data)
        {
            if (Host.Visuals.SelectedInteractable.Count() == 1)
            {
                SetStartPoint(GetLastMutationPoint());

                EndX = "";
                EndY = "";
            }

            base.Cancel(data);
        }

        /// <summary>
        /// Yields the start and the raw typed end. With either end coordinate blank, it yields the
        /// start twice, giving a zero-length preview.
        /// </summary>
        protected override IEnumerable<Point2d> GetCreationPoints()
        {
            yield return InitialCreationPoint;

            if (_endX.HasValue && _endY.HasValue)
            {
                yield return new Point2d(_endX.Value, _endY.Value);
            }
            else
            {
                yield return InitialCreationPoint;
            }
        }

        /// <summary>
        /// Converts typed end values in a given mode into an absolute end point relative to point1.
        /// For example, Delta with start (2,3) and offset (1,1) gives (3,4). RelativePolar reads
        /// point2 as (distance, angle) and is the inverse of the polar branch in
        /// SetCoordinateModePoint.
        /// </summary>
        private static Point2d GetCoordinateModePoint(CoordinateMode mode, Point2d point1, Point2d point2)
        {
            switch(mode)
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
        /// Inverse of GetCoordinateModePoint: writes the end fields so that they describe the
        /// absolute point in the given mode. A mode with no case here leaves the end fields
        /// unchanged.
        /// </summary>
        private void SetCoordinateModePoint(CoordinateMode mode, Point2d start, Point2d point)
        {
            switch (mode)
            {
                case CoordinateMode.Absolute:
                    SetEndPoint(point);
                    break;
                case CoordinateMode.Delta:
                    SetEndPoint(point - start);
                    break;
                case CoordinateMode.RelativePolar:
                    // The distance is clamped to at least 0.001, so a polar end value is never
                    // zero-length, even when the point equals the start.
                    var distance = Math.Max(start.DistanceTo(point), 0.001);
                    var angle = Math.Atan2(point.Y - start.Y, point.X - start.X);
                    SetEndPoint(new Point2d(distance, angle));
                    break;
            }
        }
        protected override Entity MakeEntity(object state)
        {
            // The state is the CoordinateCreationSource made by GetSource, so points[1] is still
            // in that source's coordinate mode and is converted here against points[0].
            var source = (CoordinateCreationSource) state;

            var points = source.Points;

            return new LineEntity(
                source.Layer,
                new List<Quaneren.Core.Layer>().AsReadOnly(),
                points[0],
                GetCoordinateModePoint(source.Mode, points[0], points[1]), 
                null,
                new DynamicEntityCollection().AsReadOnly(),
                null,
                -1,
                null,
                null,
                false);
        }


        private void SetStartPoint(Point2d point)
        {
            _startX = point.X;
            _startY = point.Y;
            RaisePropertyChanged(() => StartX);
            RaisePropertyChanged(() => StartY);
        }

        private void SetEndPoint(Point2d point)
        {
            _endX = point.X;
            _endY = point.Y;
            RaisePropertyChanged(() => EndX);
            RaisePropertyChanged(() => EndY);
        }

        /// <summary>
        /// Captures the mode at creation time, so MakeEntity interprets the points the same way
        /// even if the mode changes afterwards.
        /// </summary>
        protected override CreationSource GetSource(IEnumerable<Point2d> points)
        {
            return new CoordinateCreationSource(Visual, GetLayer(), points.ToList().AsReadOnly(), _currentCoordinateMode);
        }

        /// <summary>
        /// Only blank end fields are seeded with the start point, so end values typed before
        /// creation began are kept.
        /// </summary>
        protected override void EnterCreation(Point2d point)
        {
            base.EnterCreation(point);

            SetStartPoint(point);

            if(!_endX.HasValue)
            {
                _endX = point.X;
                RaisePropertyChanged(() => EndX);
            }

            if(!_endY.HasValue)
            {
                _endY = point.Y;
                RaisePropertyChanged(() => EndY);
            }
        }

        /// <summary>
        /// The point is in the current mode's units, so the length test differs by mode: absolute
        /// distance to the start, length of the delta vector, or the polar distance directly.
        /// </summary>
        protected override void ExitCreation(Point2d point)
        {
            double d;
            switch (CurrentCoordinateMode)
            {
                case CoordinateMode.Absolute:
                    d = point.DistanceTo(InitialCreationPoint);
                    break;
                case CoordinateMode.Delta:
                    d = Math.Sqrt(point.X * point.X + point.Y * point.Y);
                    break;
                case CoordinateMode.RelativePolar:
                    d = point.X;
                    break;
                default:
                    throw new InvalidEnumArgumentException("Invalid coordinate mode in Line Tool.ExitCreation()");
            }

            // Too-short lines return without leaving creation mode, so the user can keep editing
            // the end.
            if (d < MinimumLineLength)
            {
                return;
            }

            base.ExitCreation(point);

            EndX = "";
            EndY = "";

            // The source is built after base.ExitCreation and after the end fields are cleared. It
            // carries the current mode, which MakeEntity uses to resolve the point.
            var source = GetSource(new[] { InitialCreationPoint, point });

            // Make it undoable
            Host.UndoRedo.Record(new[] { Visual });

            // Add a new element
            Host.PatternManager.Add(source, MakeEntity, AddToHost, true);

            // Record must come before Add and Stop after it, so the whole addition forms one undo
            // step labelled with the created-line text.
            Host.UndoRedo.Stop(Resources.CreatedLineElement);
        }

        public override void Focus()
        {
            base.Focus();

            // While creating, focus goes to the end X box. Otherwise the end fields and selection
            // are cleared and input starts from the start X box.
            if(IsCreating)
            {
                _view.EndXTextBox.Focus();
            }
            else
            {
                EndX = "";
                EndY = "";
                Host.DeselectAll();
                _view.StartXTextBox.Focus();
            }
        }

        protected override bool ForceVisualMutation(Point point)
        {
            var result = base.ForceVisualMutation(point);

            // After the forced mutation, the end fields hold the visual's absolute position. Any
            // non-absolute mode is switched to Absolute so that those values read correctly.
            var visualPoint = GetLastMutationPoint();

            _endX = visualPoint.X;
            _endY = visualPoint.Y;
            RaisePropertyChanged(() => EndX);
            RaisePropertyChanged(() => EndY);
            
            if(_currentCoordinateMode != CoordinateMode.Absolute)
            {
                var accruedMode = _currentCoordinateMode;
                _currentCoordinateMode = CoordinateMode.Absolute;
                RaisePropertyChanged(() => CurrentCoordinateMode);
                RaisePropertyChanged(() => IsPolarMode);
                // GetStartPoint shows an error box if a start coordinate is blank. In that case
                // the end fields keep the values just copied.
                var oldStart = GetStartPoint();
                if (oldStart.HasValue)
                {
                    SetCoordinateModePoint(CoordinateMode.Absolute, oldStart.Value, visualPoint);
                }
            }

            return result;
        }

        protected override void TrackPosition(ProfileData data)
        {
            base.TrackPosition(data);

            // While idle with nothing selected, the start fields follow the cursor.
            if(!IsCreating && !Host.Visuals.SelectedInteractable.Any())
            {
                SetStartPoint(GetLastMutationPoint());
            }
        }

        protected override void Deselect(ProfileData data)
        {
            base.Deselect(data);

            // Mid-creation, a deselect pins the end at the clicked point. Otherwise the start
            // fields resume tracking and the end fields are cleared.
            if (IsCreating)
            {
                ForceVisualMutation(Host.ClickedPoint);
            }
            else
            {
                TrackPosition(data);
                EndX = "";
                EndY = "";
            }
        }

        protected override bool SnapHandle()
        {
            // Taken before the base snap can move the handle. After a snap the end fields show
            // this pre-snap position; with no snap and no creation, the start fields do.
            var pointBeforeSnap = GetLastMutationPoint();

            var snapped = base.SnapHandle();

            if(snapped)
            {
                SetEndPoint(pointBeforeSnap);

                return snapped;
            }

            if(!IsCreating)
            {
                SetStartPoint(pointBeforeSnap);
            }

            return snapped;
        }

        protected override void EnableSnappingMode(ProfileData data)
        {
            base.EnableSnappingMode(data);

            // Mid-creation the fields are left alone. Otherwise the start follows the last
            // mutation point and the end is cleared.
            if(IsCreating)
            {
                return;
            }

            SetStartPoint(GetLastMutationPoint());

            EndX = "";
            EndY = "";
        }

        protected override void DisableSnappingMode(ProfileData data)
        {
            base.DisableSnappingMode(data);

            // With a selection and no creation in progress, the fields are restored from the
            // initial and last created points.
            if(Host.Visuals.SelectedInteractable.Any() && !IsCreating)
            {
                SetStartPoint(InitialCreationPoint);
                SetEndPoint(LastCreatedPoint);
            }
        }

        protected override IEnumerable<GeometryHandle> MutationHandles
        {
            // Only the end handle can be mutated; the start is fixed by InitialCreationPoint.
            // Without a visual, there are none.
            get
            {
                if(Visual == null)
                {
                    yield break;
                }

                yield return Visual.Handles.GetHandle(LineHandleProperty.End);
            }
        }

        private Point2d? GetStartPoint()
        {
            // X is checked first, so at most one error box is shown per call.
            if(!_startX.HasValue)
            {
                UniformMessageBox.ShowError(Resources.InvalidXAxis, MessageBoxButton.OK);
                return null;
            }

            if(!_startY.HasValue)
            {
                UniformMessageBox.ShowError(Resources.InvalidYAxis, MessageBoxButton.OK);
                return null;
            }

            return new Point2d(_startX.Value, _startY.Value);
        }

        private Point2d? GetEndPoint()
        {
            // Returns null without any message when not creating, which makes Accept a no-op in
            // that state.
            if (!IsCreating)
            {
                return null;
            }

            if (!_endX.HasValue)
            {
                UniformMessageBox.ShowError(Resources.InvalidXAxis, MessageBoxButton.OK);
                return null;
            }

            if (!_endY.HasValue)
            {
                UniformMessageBox.ShowError(Resources.InvalidYAxis, MessageBoxButton.OK);
                return null;
            }

            return new Point2d(_endX.Value, _endY.Value);
        }

        private void ReviseVisualStartPoint()
        {
            // Moves the visual's start handle to the typed start, only when creating and both
            // coordinates are set.
            if (!IsCreating || Visual == null)
            {
                return;
            }

            if (!_startX.HasValue || !_startY.HasValue)
            {
                return;
            }

            var startHandle = Visual.Handles.GetHandle(LineHandleProperty.Start);
            var startPoint = new Point2d(_startX.Value, _startY.Value);
            startHandle.InvokeVisualMutator(startPoint);
        }

        private void ReviseVisualEndPoint()
        {
            if (!IsCreating || Visual == null)
            {
                return;
            }

            if (!_endX.HasValue || !_endY.HasValue)
            {
                return;
            }

            var end = Visual.Handles.GetHandle(LineHandleProperty.End);
            // Typed end values are converted through the current mode against InitialCreationPoint
            // before the handle is moved.
            var endPoint = GetCoordinateModePoint(_currentCoordinateMode, InitialCreationPoint, new Point2d(_endX.Value, _endY.Value));
            end.InvokeVisualMutator(endPoint);
        }

        public string StartX
        {
            get
            {
                if (!_startX.HasValue)
                {
                    return "";
                }

                return _startX.Value.ToString(CultureInfo.InvariantCulture);
            }
            // Empty text clears the field without navigating. Unparsable text is ignored and
            // leaves the field as it was. Parsing uses the invariant culture, so "1.5" is read
            // with a dot whatever the user's locale.
            set
            {
                if(string.IsNullOrEmpty(value))
                {
                    _startX = null;
                    RaisePropertyChanged(() => StartX);
                    return;
                }

                double d;
                if(double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                    _startX = d;
                    RaisePropertyChanged(() => StartX);

                    ReviseVisualStartPoint();
                    // InitialCreationPoint is only updated when both coordinates exist, so a
                    // half-typed start cannot produce a point.
                    if (IsCreating && _startY != null)
                    {
                        InitialCreationPoint = new Point2d(_startX.Value, _startY.Value);
                    }
                    // Navigate may move focus or, for StartY, begin creation, so it runs after the
                    // field and visual are updated.
                    Navigate(true, true);
                }
            }
        }

        public string StartY
        {
            get
            {
                if (!_startY.HasValue)
                {
                    return "";
                }

                return _startY.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _startY = null;
                    RaisePropertyChanged(() => StartY);
                    return;
                }

                double d;
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                    _startY = d;
                    RaisePropertyChanged(() => StartY);

                    ReviseVisualStartPoint();
                    if (IsCreating && _startX != null)
                    {
                        InitialCreationPoint = new Point2d(_startX.Value, _startY.Value);
                    }
                    Navigate(true, false);
                }
            }
        }

        public string EndX
        {
            get
            {
                if (!_endX.HasValue)
                {
                    return "";
                }

                return _endX.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _endX = null;
                    RaisePropertyChanged(() => EndX);
                    return;
                }

                double d;
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                    _endX = d;
                    RaisePropertyChanged(() => EndX);

                    // The handle is moved before navigation, so the preview already reflects the
                    // typed value.
                    ReviseVisualEndPoint();
                    Navigate(false, true);
                }
            }
        }

        public string EndY
        {
            get
            {
                if (!_endY.HasValue)
                {
                    return "";
                }

                return _endY.Value.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _endY = null;
                    RaisePropertyChanged(() => EndY);
                    return;
                }

                double d;
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                    // In polar mode, EndY is an angle and passes through ConstrainAngle before it
                    // is stored.
                    _endY = IsPolarMode ? d.ConstrainAngle(true) : d;
                    RaisePropertyChanged(() => EndY);

                    ReviseVisualEndPoint();
                    Navigate(false, false);
                }
            }
        }

        public CoordinateMode CurrentCoordinateMode
        {
            get { return _currentCoordinateMode; }
            // Changing the mode rewrites the end fields so that the actual end point stays put.
            // For example, start (2,3) with Absolute end (5,7) switched to Delta becomes end
            // fields (3,4). If any coordinate is blank, the fields are left as typed.
            set
            {
                var previousMode = _currentCoordinateMode;
                Set(() => CurrentCoordinateMode, ref _currentCoordinateMode, value);
                RaisePropertyChanged(() => IsPolarMode);

                if (_startX != null && _startY != null && _endX != null && _endY != null)
                {
                    var oldStart = new Point2d(_startX.Value, _startY.Value);
                    var oldEnd = new Point2d(_endX.Value, _endY.Value);
                    var realEnd = GetCoordinateModePoint(previousMode, oldStart, oldEnd);
                    SetCoordinateModePoint(value, oldStart, realEnd);
                }
            }
        }

        public bool IsPolarMode => CurrentCoordinateMode == CoordinateMode.RelativePolar;

        private void EndKeyNavigation()
        {
            Accept();
        }

        /// <summary>
        /// With Shift held, focus moves backward: StartY goes to StartX, EndY to EndX, and either X
        /// box to StartY. Without Shift, only committing StartY while idle acts, starting creation
        /// at the typed start point.
        /// </summary>
        private void Navigate(bool isStart, bool isX)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (isStart && !isX)
                {
                    _view.StartXTextBox.Focus();
                }
                else if (!isX)
                {
                    _view.EndXTextBox.Focus();
                }
                else
                {
                    _view.StartYTextBox.Focus();
                }
            }
            else
            {
                if (isStart && !isX)
                {
                    if (!IsCreating)
                    {
                        // Start the tool once both start coordinates have been entered.
                        var point = GetStartPoint();
                        if (point == null)
                        {
                            return;
                        }

                        EnterCreation(point.Value);
                    }
                }
            }
        }

        protected override void KeyDown(KeyEventArgs e)
        {
            // Mode keys work at any time. When a line is being edited, its end fields are
            // converted by the CurrentCoordinateMode setter.
            switch (e.Key)
            {
                case Key.Escape:
                    Cancel(null);
                    e.Handled = true;
                    break;
                case Key.Return:
                    EndKeyNavigation();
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
            }
        }

        protected override void OnCloseRequested(CloseToolEventArgs e)
        {
            // The incoming arguments are ignored; the base always receives a new
            // CloseToolEventArgs(true).
            base.OnCloseRequested(new CloseToolEventArgs(true));
        }

        protected override bool CanAccept()
        {
            return IsCreating;
        }

        protected override void Accept()
        {
            // The end is taken from the typed fields in the current mode, which is the form
            // ExitCreation's length check expects.
            var endPoint = GetEndPoint();

            if(endPoint == null || !IsCreating)
            {
                return;
            }
            
            // If ExitCreation rejects a too-short line, the deferred reset below still runs.
            ExitCreation(endPoint.Value);

            // Defer the deselection to keep identical behavior to a left-click
            Host.Dispatcher.BeginInvoke(new Action(() =>
            {
                Host.DeselectAll();

                // Converts the current mouse position to canvas coordinates, so the next line
                // starts where the cursor is.
                SetStartPoint(Host.CanvasManager.GetPosition(Host.GetCurrentMousePosition()));
                EndX = "";
                EndY = "";
            }), DispatcherPriority.Normal);
        }
    }
}
