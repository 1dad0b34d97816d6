/*
 * An interactive tool that builds a three-point arc (start, end, middle) from canvas clicks or
 * from coordinates typed into its panel. `_creationMode` records which point the next input sets
 * and moves Start → End → Middle. While only the start is known, the preview visual is a short
 * line. Once an end exists, the preview is replaced by an arc through a default or user-given
 * middle. Typed values, pointer tracking and key presses all feed `ContinueCreation`,
 * `ReviseVisualStartPoint`/`ReviseVisualEndPoint` and `RebuildVisual`, which swap the preview
 * through the host; `ExitCreation` then adds the arc as one undo step and resets the fields for
 * the next arc.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.PatternEditing.DataSources;
using Quaneren.Presentation.Core.GeometryBuilders.Conics;
using Quaneren.Presentation.Core.GeometryBuilders.Lines;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;


namespace Quaneren.Presentation.Core.PatternEditing.Tools.Creation.Conics.Arc
{
    [Obfuscation(Exclude = true)]
    public sealed class Tool : CreationTool
    {
        /// <summary>
        /// Set when the panel gains keyboard focus and cleared by the next `TrackPosition`. While
        /// it is set, the start and end boxes report enabled whatever the mode, and the middle
        /// boxes do too during creation.
        /// </summary>
        private bool _hasFocus;
        /// <summary>
        /// Created lazily by `View`; `Focus` and `Navigate` dereference it directly.
        /// </summary>
        private ToolPanelView _view;

        /// <summary>
        /// Backing values for the coordinate boxes; null means the box is empty. Start, end and
        /// middle are written by the setters or by `SetStart`/`SetEnd`/`SetMiddle`; center, radius
        /// and sweep are written only by `TryReviseInfo`.
        /// </summary>
        private double ?_startX;
        private double ?_startY;
        private double ?_endX;
        private double ?_endY;
        private double ?_middleX;
        private double ?_middleY;
        private double ?_centerX;
        private double ?_centerY;
        private double ?_radius;
        private double ?_sweep;

        /// <summary>
        /// Reading `View` here creates the panel, so the focus handler is attached before the tool
        /// is first used.
        /// </summary>
        public Tool(IToolHost host, Branch branch) : base(host, branch)
        {
            if (_middleX.HasValue)
            {
                this.MiddleX = "";
            }
            if (_middleY.HasValue)
            {
                this.MiddleY = "";
            }

            if (View is ToolPanelView view)
            {
                view.GotKeyboardFocus += View_GotFocus;
            }
        }

        /// <summary>
        /// Raising the enabled flags lets every box become editable while the panel has keyboard
        /// focus.
        /// </summary>
        private void View_GotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            _hasFocus = true;
            RaiseEnabledChanged();
        }

        public override string Name
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.ArcCreationTool; }
        }

        public override string Description
        {
            get { return Quaneren.Presentation.Core.Properties.Resources.ArcCreationToolDescription; }
        }

        public override Type ElementType
        {
            get { return typeof(ArcEntity); }
        }

        /// <summary>
        /// Built on first access with this tool as its data context, so bindings read the string
        /// properties below.
        /// </summary>
        public override object View
        {
            get { return _view ?? (this._view = (new ToolPanelView { DataContext = this })); }
        }

        public override string ImageName
        {
            get { return "Arc"; }
        }

        /// <summary>
        /// Checks X before Y, so when both are missing only the X error is shown; any null return
        /// has already told the user why.
        /// </summary>
        private Point2d? GetPoint(double? x, double? y)
        {
            if (!x.HasValue)
            {
                UniformMessageBox.ShowError(Resources.InvalidXAxis, MessageBoxButton.OK);
                return null;
            }

            if (!y.HasValue)
            {
                UniformMessageBox.ShowError(Resources.InvalidYAxis, MessageBoxButton.OK);
                return null;
            }

            return new Point2d(x.Value, y.Value);
        }

        /// <summary>
        /// Names the point that the next click or typed coordinate sets.
        /// </summary>
        public enum ArcCreationMode
        {
            None,
            Start,
            End,
            Middle
        }

        /// <summary>
        /// Index 0 holds the start and index 1 the end. `ExitCreation` appends the middle at index
        /// 2 just before committing, and the list is cleared afterwards.
        /// </summary>
        private readonly List<Point2d> _points = new List<Point2d>();
        private ArcCreationMode _creationMode = ArcCreationMode.Start;

        /// <summary>
        /// Puts the caret in the X box of the current step. When no arc is in progress, it also
        /// clears the selection and empties the end and middle boxes, leaving the start box as is.
        /// </summary>
        public override void Focus()
        {
            base.Focus();

            switch (_creationMode)
            {
                case ArcCreationMode.Start:
                    _view.StartXTextBox.Focus();
                    break;
                case ArcCreationMode.End:
                    _view.EndXTextBox.Focus();
                    break;
                case ArcCreationMode.Middle:
                    _view.MiddleXTextBox.Focus();
                    break;
            }

            if (IsCreating)
            {
                return;
            }

            Host.DeselectAll();

            EndX = "";
            EndY = "";
            MiddleX = "";
            MiddleY = "";
        }

        /// <summary>
        /// Supplies the two points of the line preview. Without a complete end, the second point is
        /// offset by 0.01 on X so the line is not zero length; for example, start (5,5) gives
        /// (5.01,5).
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
                yield return InitialCreationPoint + new Point2d(.01, 0);
            }
        }

        /// <summary>
        /// Builds a line from the first two points of the source, used as the preview while no
        /// middle is known.
        /// </summary>
        private static Entity MakeLineEntity(CoordinateCreationSource source)
        {
            var line = new Line2d(source.Points[0], source.Points[1]);
            return new Quaneren.Core.Entities.LineEntity(source.Layer, new List<Layer>().AsReadOnly(), line, null, new DynamicEntityCollection().AsReadOnly());
        }

        /// <summary>
        /// The three points are read as start, middle, end, which is the order every caller builds
        /// them in.
        /// </summary>
        private static Entity MakeArcEntity(CoordinateCreationSource source)
        {
            var arc = new Arc2d(source.Points[0], source.Points[1], source.Points[2]);
            return new ArcEntity(source.Layer, new List<Layer>().AsReadOnly(), arc, null, new DynamicEntityCollection().AsReadOnly());
        }

        /// <summary>
        /// Any point count other than three yields a line, so the two-point sources from
        /// `GetCreationPoints` become line previews. This method is also passed to
        /// `PatternManager.Add` for the committed arc.
        /// </summary>
        protected override Entity MakeEntity(object state)
        {
            var source = (CoordinateCreationSource)state;
            if (source.Points.Count != 3)
            {
                return MakeLineEntity(source);
            }

            return MakeArcEntity(source);
        }

        /// <summary>
        /// Every mode change re-raises the enabled flags so the panel enables only the boxes for
        /// the current step.
        /// </summary>
        private void SetCreationMode(ArcCreationMode mode)
        {
            _creationMode = mode;
            RaiseEnabledChanged();
        }

        private void RaiseEnabledChanged()
        {
            RaisePropertyChanged(() => IsStartEnabled);
            RaisePropertyChanged(() => IsEndEnabled);
            RaisePropertyChanged(() => IsMiddleEnabled);
        }

        /// <summary>
        /// A start set this way moves straight on to waiting for the end.
        /// </summary>
        protected override void EnterCreation(Point2d point)
        {
            EnterArcCreation(point);
            SetCreationMode(ArcCreationMode.End);
        }

        /// <summary>
        /// Replaces the start in slot 0 rather than adding a second one, then mirrors it into the
        /// start boxes. The `StartX` setter calls this directly, so entering X then Y does not
        /// change the mode there.
        /// </summary>
        private void EnterArcCreation(Point2d point)
        {
            base.EnterCreation(point);
            if (_points.Any())
            {
                _points[0] = point;
            }
            else
            {
                _points.Add(point);
            }
            SetStart(point);
        }

        /// <summary>
        /// Places the default middle on the perpendicular bisector of the chord, a quarter chord
        /// length from its center. For start (0,0) and end (4,0), the center is (2,0) and the
        /// offset is 1, giving a point one unit off the chord at x = 2, on the side set by
        /// `Rotate`.
        /// </summary>
        private static Point2d GetDefaultMiddle(Point2d start, Point2d end)
        {
            var line = new Line2d(start, end);
            var center = line.Center();
            double radius = line.Length / 4;
            var point = center;
            end -= center;
            end = end.Unit();
            return point + end.Rotate(Math.PI / 2) * radius;
        }

        /// <summary>
        /// In Middle mode, a click commits the arc instead of moving a point.
        /// </summary>
        protected override void ContinueCreation(Point point, Point2d canvasPoint)
        {
            if (_creationMode == ArcCreationMode.Middle)
            {
                ExitCreation(canvasPoint);
                return;
            }
            // The 0.011 radius just covers the 0.01 placeholder end from `GetCreationPoints`, so
            // clicks on or next to the start are ignored.
            if (InitialCreationPoint.IsWithinCircle(canvasPoint, 0.011))
            {
                return;
            }


            // The mode before this click tells `GetNewArcMidPoint` which endpoint moved.
            var oldMode = _creationMode; 
            // An end click stores the end in slot 1 and moves on to the middle. `LastCreatedPoint`
            // is what `ExitCreation` measures the arc length against.
            if (_creationMode == ArcCreationMode.End)
            {
               
                SetCreationMode(ArcCreationMode.Middle);
                if (_points.Count == 1)
                {
                    _points.Add(canvasPoint);
                }
                else
                {
                    _points[1] = canvasPoint;
                }

                LastCreatedPoint = canvasPoint;
            }
            else if (_creationMode == ArcCreationMode.Start)
            {
                // A new start click skips straight to Middle when the preview is already an arc,
                // since the end is then known; otherwise it still needs an end.
                SetCreationMode(Visual.Entity is ArcEntity ? ArcCreationMode.Middle : ArcCreationMode.End);
                if (_points.Count == 0)
                {
                    _points.Add(canvasPoint);
                }
                else
                {
                    _points[0] = canvasPoint;
                }
                InitialCreationPoint = canvasPoint;
            }

            // Without an end point only the line preview can be rebuilt.
            if (_points.Count < 2)
            {
                var lineSource = new CoordinateCreationSource(null, Visual.Entity.Layer,
                    GetCreationPoints().ToList().AsReadOnly(), CoordinateMode.Absolute);
                Visual = Host.ReplaceVisual(Visual, MakeEntity(lineSource), true);
                return;
            }
            
            Point2d midPoint;
            // if there is no default midpoint given, set a default one
            if (!_middleX.HasValue || !_middleY.HasValue)
            {
                // Writing the default back to the middle boxes makes later moves keep it on the
                // arc instead of recomputing it.
                midPoint = GetDefaultMiddle(_points[0], _points[1]);
                SetMiddle(midPoint);
            }
            else if (Visual.Entity is ArcEntity ent)
            {
               
                // Keeps the user's middle but moves it onto the arc with the changed endpoint, so
                // the arc's bulge follows the edit.
                midPoint = GetNewArcMidPoint(oldMode, ent, new Point2d(_middleX.Value, _middleY.Value));
                SetMiddle(midPoint);

            }
            else
            {
                // The preview is still a line here, so the typed middle is used exactly as
                // entered.
                midPoint = new Point2d(_middleX.Value, _middleY.Value);
            }
            
            // Ordered start, middle, end to match what `MakeArcEntity` expects.
            var source = new CoordinateCreationSource(null, Visual.Entity.Layer,
                new List<Point2d> { _points[0], midPoint, _points[1] }.AsReadOnly(), CoordinateMode.Absolute);

           Visual = Host.ReplaceVisual(Visual, MakeEntity(source), true);
        }

        /// <summary>
        /// Applies the moved start or end to the current arc, then returns the middle on that arc
        /// closest to the old middle. Any other mode returns the old middle unchanged.
        /// </summary>
        private Point2d GetNewArcMidPoint(ArcCreationMode mode, ArcEntity ent, Point2d oldMidPoint)
        {
            if (mode == ArcCreationMode.Start)
            {
                return ent.WithStart(_points[0]).Geometry.WithClosestMiddle(oldMidPoint).Middle;

            }
            else if (mode == ArcCreationMode.End)
            {
                return ent.WithEnd(_points[1]).Geometry.WithClosestMiddle(oldMidPoint).Middle;
            }
            return oldMidPoint;
        }

        /// <summary>
        /// An arc whose end lies closer to its start than `CircleHandleBuilder.MinimumRadius`, or
        /// that has no end yet, is discarded and the tool returns to waiting for a start.
        /// </summary>
        protected override void ExitCreation(Point2d point)
        {
            base.ExitCreation(point);
            if (InitialCreationPoint.DistanceTo(LastCreatedPoint) < CircleHandleBuilder.MinimumRadius || _points.Count == 1)
            {
                Host.RemoveVisual(Visual);
                Visual = null;
                _points.Clear();
                SetCreationMode(ArcCreationMode.Start);
                return;
            }

            // Appended at index 2, so the source below reorders [0],[2],[1] into start, middle,
            // end.
            var midPoint = GetValidMiddlePoint(point);

            _points.Add(midPoint);

            var source = GetSource(new[] { _points[0], _points[2], _points[1] });

            // Recording before the add and stopping after it groups the creation into a single
            // undo step with the arc-created label.
            Host.UndoRedo.Record(new[] { Visual });
            Host.PatternManager.Add(source, MakeEntity, AddToHost, true);
            Host.UndoRedo.Stop(Resources.CreatedArcElement);

            // Dropping the preview reference and points makes the next click begin a new arc.
            Visual = null;
            _points.Clear();

            // clear all boxes for next input
            EndX = "";
            EndY = "";
            MiddleX = "";
            MiddleY = "";

            SetCreationMode(ArcCreationMode.Start);
        }

        /// <summary>
        /// Falls back to the default middle when the candidate is within 0.001 of either endpoint,
        /// since three nearly coincident points give no usable arc, or when the preview is still a
        /// line. Otherwise the candidate is moved to the closest middle on the preview arc.
        /// </summary>
        private Point2d GetValidMiddlePoint(Point2d midPoint)
        {
            var defaultMid = GetDefaultMiddle(_points[0], _points[1]);
            //if the midPoint is very close to the start or end points, reset to default midpoint
            if (midPoint.DistanceTo(_points.Last()) < 0.001 || midPoint.DistanceTo(_points.First()) < 0.001)
            {
                return defaultMid;
            }

            if (!(Visual.Entity is ArcEntity ent))
            {
                return defaultMid;
            }
            
            return ent.WithClosestMiddle(midPoint).Middle;
        }

        /// <summary>
        /// In Middle mode the visual is mutated directly, skipping the base constrained handling;
        /// in other modes the derived info is refreshed afterwards.
        /// </summary>
        protected override void ConstrainedMutate(ProfileData obj)
        {
            if(_creationMode == ArcCreationMode.Middle)
            {
                MutateVisual(obj);
                return;
            }
            base.ConstrainedMutate(obj);
            TryReviseInfo();

        }

        /// <summary>
        /// A constrained click in Middle mode commits at the tracked pointer position, because
        /// `ContinueCreation` exits creation in that mode.
        /// </summary>
        protected override void ConstrainedClick(ProfileData obj)
        {
            if (_creationMode == ArcCreationMode.Middle)
            {
                var tempPt = Host.TrackedPosition;
                ContinueCreation(tempPt, Host.CanvasManager.GetPosition(tempPt));
                return;
            }
            base.ConstrainedClick(obj);
        }

        /// <summary>
        /// With exactly one selected interactable, the start boxes take the last pointer point and
        /// the other boxes are emptied. The base cancel then runs and the tool goes back to waiting
        /// for a start.
        /// </summary>
        public override void Cancel(ProfileData data)
        {
            if (Host.Visuals.SelectedInteractable.Count() == 1)
            {
                SetStart(GetLastMutationPoint());
                EndX = "";
                EndY = "";
                MiddleX = "";
                MiddleY = "";
            }

            base.Cancel(data);
            _points.Clear();
            SetCreationMode(ArcCreationMode.Start);
        }

        /// <summary>
        /// Exposes only the handle for the current step. For start and end the line handle is tried
        /// before the arc handle, since the preview may be either shape; only arcs have a middle
        /// handle, hence the null check.
        /// </summary>
        protected override IEnumerable<GeometryHandle> MutationHandles
        {
            get
            {
                if (Visual == null)
                {
                    yield break;
                }

                switch (_creationMode)
                {
                    case ArcCreationMode.Middle:
                        var pt = Visual.Handles.GetHandle(ArcHandleProperty.Middle);
                        if (pt != null)
                        {
                            yield return pt;
                        }

                        break;
                    case ArcCreationMode.End:

                        yield return Visual.Handles.GetHandle(LineHandleProperty.End) ??
                                     Visual.Handles.GetHandle(ArcHandleProperty.End);

                        break;
                    case ArcCreationMode.Start:

                        yield return Visual.Handles.GetHandle(LineHandleProperty.Start) ??
                                     Visual.Handles.GetHandle(ArcHandleProperty.Start);

                        break;
                }
            }
        }

        /// <summary>
        /// Writes the fields and notifies the bindings without going through the string setters, so
        /// no parsing, visual revision or creation step is triggered. The same holds for `SetEnd`
        /// and `SetMiddle`.
        /// </summary>
        private void SetStart(Point2d point)
        {
            _startX = point.X;
            _startY = point.Y;
            RaisePropertyChanged(() => StartX);
            RaisePropertyChanged(() => StartY);
        }

        private void SetEnd(Point2d point)
        {
            _endX = point.X;
            _endY = point.Y;
            RaisePropertyChanged(() => EndX);
            RaisePropertyChanged(() => EndY);
        }

        private void SetMiddle(Point2d point)
        {
            _middleX = point.X;
            _middleY = point.Y;
            RaisePropertyChanged(() => MiddleX);
            RaisePropertyChanged(() => MiddleY);
        }

        /// <summary>
        /// After the base moves a handle, the center, radius and sweep are recomputed from the
        /// boxes.
        /// </summary>
        protected override bool MutateVisual(ProfileData data)
        {
            var ret = base.MutateVisual(data);
            TryReviseInfo();
            return ret;

        }

        /// <summary>
        /// Snapping may move a point, so the derived info is refreshed afterwards too.
        /// </summary>
        protected override bool SnapHandle()
        {
            var ret = base.SnapHandle();
            TryReviseInfo();
            return ret;
        }

        /// <summary>
        /// Pointer movement ends the focus override, so the enabled boxes go back to following the
        /// mode.
        /// </summary>
        protected override void TrackPosition(ProfileData data)
        {
            if (_hasFocus)
            {
                _hasFocus = false;
                RaiseEnabledChanged();
            }
            base.TrackPosition(data);

            Point2d? point;
            switch (_creationMode)
            {
                // The pointer position is copied into the boxes of the point currently being
                // placed.
                case ArcCreationMode.Start:
                    point = GetLastMutationPoint();
                    SetStart(point.Value);
                    break;
                case ArcCreationMode.End:
                    point = GetLastMutationPoint();
                    SetEnd(point.Value);

                    break;
                // `point` stays null in Middle mode, so the adjustment below is skipped; the
                // tracked position is itself the middle.
                case ArcCreationMode.Middle:
                    point = null;
                    SetMiddle(GetLastMutationPoint());
                    break;
                default:
                    point = null;
                    break;
            }

            // The middle is kept on the arc only while a start or end is being dragged during
            // creation and a middle already exists.
            if (!point.HasValue || !IsCreating || Visual == null || !_middleX.HasValue || !_middleY.HasValue)
            {
                return;
            }


            // Moving an endpoint of an arc preview resets the middle boxes to the closest middle
            // on the arc with that endpoint moved, so the displayed middle stays on the curve.
            if (Visual.Entity is ArcEntity ent)
            {
                ArcEntity tempArc = _creationMode == ArcCreationMode.End
                    ? ent.WithEnd(point.Value)
                    : ent.WithStart(point.Value);
                SetMiddle(tempArc.WithClosestMiddle(new Point2d(_middleX.Value, _middleY.Value)).Middle);
            }
        }
        
        /// <summary>
        /// During creation, a deselect pushes the preview to the clicked point. Otherwise every box
        /// is emptied and `TrackPosition` refills the start from the pointer.
        /// </summary>
        protected override void Deselect(ProfileData data)
        {
            base.Deselect(data);

            if (IsCreating)
            {
                ForceVisualMutation(Host.ClickedPoint);
                return;
            }

            StartX = "";
            StartY = "";
            EndX = "";
            EndY = "";
            MiddleX = "";
            MiddleY = "";

            SetCreationMode(ArcCreationMode.Start);
            TrackPosition(data);
        }

        /// <summary>
        /// Input is parsed with the invariant culture, allowing thousands separators, so "1,234.5"
        /// becomes 1234.5. An empty string clears the value, and unparsable text is ignored,
        /// leaving the previous value in place.
        /// </summary>
        public string StartX
        {
            get
            {
                return _startX.HasValue ? _startX.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _startX = null;
                    RaisePropertyChanged(() => StartX);
                    return;
                }

                if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var x))
                {
                    _startX = x;
                    RaisePropertyChanged(() => StartX);
                    ReviseVisualStartPoint();
                    // Once both start coordinates exist, creation begins without changing the
                    // mode. During creation, the stored start and the initial creation point are
                    // replaced instead.
                    if (!IsCreating && _startY.HasValue)
                    {
                        EnterArcCreation(new Point2d(_startX.Value, _startY.Value));
                    }
                    else if(_startY.HasValue)
                    {
                        _points[0] = new Point2d(_startX.Value, _startY.Value);
                        InitialCreationPoint = _points[0];
                    }
                    TryReviseInfo();
                }
            }
        }

        /// <summary>
        /// Works like `StartX`, but completing the start here moves to waiting for the end, both
        /// through `EnterCreation` and in the in-progress branch.
        /// </summary>
        public string StartY
        {
            get
            {
                return _startY.HasValue ? _startY.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _startY = null;
                    RaisePropertyChanged(() => StartY);
                    return;
                }

                if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var y))
                {
                    _startY = y;
                    RaisePropertyChanged(() => StartY);
                    ReviseVisualStartPoint();
                    if (!IsCreating && _startX.HasValue)
                    {
                        EnterCreation(new Point2d(_startX.Value, _startY.Value));
                    }
                    else if (_startX.HasValue)
                    {
                        _points[0] = new Point2d(_startX.Value, _startY.Value);
                        InitialCreationPoint = _points[0];
                        SetCreationMode(ArcCreationMode.End);
                    }
                    TryReviseInfo();
                }
                
            }
        }

        /// <summary>
        /// The start boxes are editable while the start is being placed, in None mode, or while the
        /// panel has focus.
        /// </summary>
        public bool IsStartEnabled
        {
            get
            {
                return _hasFocus || _creationMode == ArcCreationMode.Start || _creationMode == ArcCreationMode.None;
            }
        }

        /// <summary>
        /// Stores the end in slot 1 only when a start exists, and also sets `LastCreatedPoint` for
        /// the length check in `ExitCreation`. The preview itself is updated by
        /// `ReviseVisualEndPoint`.
        /// </summary>
        public string EndX
        {
            get
            {
                return _endX.HasValue ? _endX.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _endX = null;
                    RaisePropertyChanged(() => EndX);
                    return;
                }

                if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var x))
                {
                    _endX = x;
                    RaisePropertyChanged(() => EndX);
                    ReviseVisualEndPoint();
                    if (_endY.HasValue && _points.Any())
                    {
                        var newPt = new Point2d(_endX.Value, _endY.Value);
                        if (_points.Count == 1)
                        {
                            _points.Add(newPt);
                        }
                        else
                        {
                            _points[1] = newPt;
                        }
                        LastCreatedPoint = newPt;
                    }
                    TryReviseInfo();
                }
            }
        }

        public string EndY
        {
            get
            {
                return _endY.HasValue ? _endY.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _endY = null;
                    RaisePropertyChanged(() => EndY);
                    return;
                }

                if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var y))
                {
                    _endY = y;
                    RaisePropertyChanged(() => EndY);
                    ReviseVisualEndPoint();
                    // Drops from Middle back to End first, because in Middle mode
                    // `ContinueCreation` would commit the arc instead of moving its end.
                    if (IsCreating && _endX.HasValue)
                    {
                        if (_creationMode == ArcCreationMode.Middle)
                        {
                            SetCreationMode(ArcCreationMode.End);
                        }
                        ContinueCreation(LastViewPoint, new Point2d(_endX.Value, y));
                    }
                    TryReviseInfo();
                }
            }
        }

        /// <summary>
        /// Needs both start and end coordinates. With a full three-point set, it recomputes the
        /// middle on the arc with the new end and rebuilds the preview. Otherwise it drives the end
        /// handle of the line or arc preview through its mutator.
        /// </summary>
        private void ReviseVisualEndPoint()
        {
            if (!IsCreating || Visual == null)
            {
                return;
            }
            if (!_startX.HasValue || !_startY.HasValue || !_endX.HasValue || !_endY.HasValue)
            {
                return;
            }

            var endPt = new Point2d(_endX.Value, _endY.Value);

            if (_points.Count == 3 && _middleX.HasValue && _middleY.HasValue)
            {
                var midPt = ((ArcEntity)Visual.Entity).WithEnd(endPt).WithClosestMiddle(new Point2d(_middleX.Value, _middleY.Value)).Middle;
                SetMiddle(midPt);

                RebuildVisual();
                return;
            }

            var endHandle = Visual.Handles.GetHandle(LineHandleProperty.End) ?? Visual.Handles.GetHandle(ArcHandleProperty.End);
            endHandle.InvokeVisualMutator(endPt);


        }

        /// <summary>
        /// Mirror of `ReviseVisualEndPoint` for the start point.
        /// </summary>
        private void ReviseVisualStartPoint()
        {
            if (!IsCreating || Visual == null)
            {
                return;
            }
            if (!_startX.HasValue || !_startY.HasValue || !_endX.HasValue || !_endY.HasValue)
            {
                return;
            }

            var startPt = new Point2d(_startX.Value, _startY.Value);

            if (_points.Count == 3 && _middleX.HasValue && _middleY.HasValue)
            {
                var midPt = ((ArcEntity)Visual.Entity).WithStart(startPt).WithClosestMiddle(new Point2d(_middleX.Value, _middleY.Value)).Middle;
                SetMiddle(midPt);

                RebuildVisual();
                return;
            }

            var startHandle = Visual.Handles.GetHandle(LineHandleProperty.Start) ?? Visual.Handles.GetHandle(ArcHandleProperty.Start);
            startHandle.InvokeVisualMutator(startPt);


        }

        /// <summary>
        /// The end boxes are editable while the end is being placed, in None mode, or while the
        /// panel has focus.
        /// </summary>
        public bool IsEndEnabled
        {
            get
            {
                return _hasFocus || _creationMode == ArcCreationMode.End || _creationMode == ArcCreationMode.None;
            }
        }

        /// <summary>
        /// A typed middle coordinate is read as a coordinate on the chord's perpendicular bisector;
        /// the other coordinate is derived by `CalculateMidPoint`.
        /// </summary>
        public string MiddleX
        {
            get
            {
                return _middleX.HasValue ? _middleX.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _middleX = null;
                    RaisePropertyChanged(() => MiddleX);
                    return;
                }

                if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var x))
                {
                    _middleX = x;
                    RaisePropertyChanged(() => MiddleX);
                    if (IsCreating)
                    {
                        CalculateMidPoint(x, true);
                    }
                    TryReviseInfo();
                }
            }
        }

        public string MiddleY
        {
            get
            {
                return _middleY.HasValue ? _middleY.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _middleY = null;
                    RaisePropertyChanged(() => MiddleY);
                    return;
                }

                if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var y))
                {
                    _middleY = y;
                    RaisePropertyChanged(() => MiddleY);
                    if (IsCreating)
                    {
                        CalculateMidPoint(y, false);
                    }
                    TryReviseInfo();
                }
            }
        }

        /// <summary>
        /// Rotating the chord a quarter turn about its center gives its perpendicular bisector. The
        /// typed X or Y picks a point on that line, which is then checked and moved onto the arc.
        /// For start (0,0) and end (4,0) the bisector is the line x = 2, so a typed Y of 1 gives
        /// the candidate (2,1).
        /// </summary>
        private void CalculateMidPoint(double value, bool isX)
        {
            if (!IsCreating || Visual == null || !(Visual.Entity is ArcEntity))
            {
                return;
            }

            if (!_startX.HasValue || !_startY.HasValue || !_endX.HasValue || !_endY.HasValue)
            {
                return;
            }
            
            var startToEnd = new Line2d(_startX.Value, _startY.Value, _endX.Value, _endY.Value);
            var bisector = startToEnd.RotateAbout(startToEnd.Center(), Math.PI / 2);
            
            SetMiddle(GetValidMiddlePoint(bisector.GetPointOnLine(value, isX)));

            RebuildVisual();
        }

        /// <summary>
        /// The middle boxes are editable in Middle or None mode, or with panel focus, but only
        /// during creation.
        /// </summary>
        public bool IsMiddleEnabled
        {
            get
            {
                return (IsCreating && _hasFocus) || _creationMode == ArcCreationMode.Middle || _creationMode == ArcCreationMode.None;
            }
        }

        /// <summary>
        /// Center, radius and sweep are display-only; they have no setters and are filled by
        /// `TryReviseInfo`.
        /// </summary>
        public string CenterX
        {
            get
            {
                return _centerX.HasValue ? _centerX.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
        }

        public string CenterY
        {
            get
            {
                return _centerY.HasValue ? _centerY.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
        }

        public string Radius
        {
            get
            {
                return _radius.HasValue ? _radius.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
        }

        public string SweepAngle
        {
            get
            {
                return _sweep.HasValue ? _sweep.Value.ToString(CultureInfo.InvariantCulture) : "";
            }
        }

        /// <summary>
        /// Runs only during creation with an arc preview and all six point coordinates present. It
        /// builds the arc from the boxes and publishes its center, radius and sweep angle.
        /// </summary>
        private void TryReviseInfo()
        {
            if (!IsCreating || !(Visual.Entity is ArcEntity) || !_startX.HasValue || !_startY.HasValue || !_middleX.HasValue || !_middleY.HasValue || !_endX.HasValue || !_endY.HasValue)
            {
                return;
            }

            var arc = new Arc2d(new Point2d(_startX.Value, _startY.Value), new Point2d(_middleX.Value, _middleY.Value),
                new Point2d(_endX.Value, _endY.Value));

            _centerX = arc.Center.X;
            _centerY = arc.Center.Y;
            _radius = arc.Radius;
            _sweep = arc.SweepAngle;

            RaisePropertyChanged(() => CenterX);
            RaisePropertyChanged(() => CenterY);
            RaisePropertyChanged(() => Radius);
            RaisePropertyChanged(() => SweepAngle);
        }

        /// <summary>
        /// Rebuilds only when exactly one interactable is selected. A missing coordinate shows an
        /// error through `GetPoint` and leaves the preview unchanged.
        /// </summary>
        private void RebuildVisual()
        {
            if (Host.Visuals.SelectedInteractable.Count() != 1)
            {
                return;
            }

            var start = GetPoint(_startX, _startY);
            var end = GetPoint(_endX, _endY);
            var mid = GetPoint(_middleX, _middleY);

            if (!start.HasValue || !end.HasValue || !mid.HasValue)
            {
                return;
            }


            var source = GetSource(new[] { start.Value, mid.Value, end.Value });
            Visual = Host.ReplaceVisual(Visual, MakeEntity(source), true);
            
        }

        /// <summary>
        /// Shift+Tab from the first box of the end or middle step goes back one step. Tab from the
        /// last box of the start or end step goes forward only when the box text equals the stored
        /// value, meaning the typed text was accepted. Tab with focus outside every box accepts the
        /// arc during creation.
        /// </summary>
        private void Navigate(KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (_creationMode == ArcCreationMode.End && _view.EndXTextBox.IsFocused)
                {
                    SetCreationMode(ArcCreationMode.Start);
                }
                else if (_creationMode == ArcCreationMode.Middle && _view.MiddleXTextBox.IsFocused)
                {
                    SetCreationMode(ArcCreationMode.End);
                }

                return;
            }

            if (_creationMode == ArcCreationMode.Start && _view.StartYTextBox.IsFocused && _view.StartYTextBox.Text.Equals(StartY))
            {
                SetCreationMode(ArcCreationMode.End);

            }
            else if (_creationMode == ArcCreationMode.End && _view.EndYTextBox.IsFocused && _view.EndYTextBox.Text.Equals(EndY))
            {
                SetCreationMode(ArcCreationMode.Middle);

            }
            else if (!_view.StartXTextBox.IsFocused && !_view.StartYTextBox.IsFocused && !_view.MiddleXTextBox.IsFocused &&
                !_view.MiddleYTextBox.IsFocused && !_view.EndXTextBox.IsFocused && !_view.EndYTextBox.IsFocused && IsCreating)
            {
                Accept();
                e.Handled = true;
            }
            
        }

        /// <summary>
        /// Enter commits only while the middle is being placed. Escape always cancels and consumes
        /// the key.
        /// </summary>
        protected override void KeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                    Navigate(e);
                    break;
                case Key.Enter:
                    if (_creationMode == ArcCreationMode.Middle)
                    {
                        Accept();
                    }
                    break;
                case Key.Escape:
                    Cancel(null);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Closing during creation only cancels the arc in progress. Otherwise the base receives
        /// its own new close arguments built with true, not the incoming ones.
        /// </summary>
        protected override void OnCloseRequested(CloseToolEventArgs e)
        {
            if (IsCreating)
            {
                Cancel(null);
            }
            else
            {
                base.OnCloseRequested(new CloseToolEventArgs(true));
            }
        }

        /// <summary>
        /// Acceptance is allowed during creation, or while the end is being placed.
        /// </summary>
        protected override bool CanAccept()
        {
            return IsCreating || _creationMode == ArcCreationMode.End;
        }

        /// <summary>
        /// Needs both the end and the middle. The end is captured before `ExitCreation` clears the
        /// fields, so the queued action can make it the start of the next arc.
        /// </summary>
        protected override void Accept()
        {
            if (!IsCreating || _creationMode == ArcCreationMode.None)
            {
                return;
            }

            var end = GetPoint(_endX, _endY);
            if (!end.HasValue)
            {
                return;
            }

            var mid = GetPoint(_middleX, _middleY);
            if (!mid.HasValue)
            {
                return;
            }

            ExitCreation(mid.Value);

            // Queued on the dispatcher, so it runs after the current input handling finishes and
            // after the resets made by `ExitCreation`.
            Host.Dispatcher.BeginInvoke(new Action(() =>
            {
                SetStart(end.Value);

                EndX = "";
                EndY = "";
                MiddleX = "";
                MiddleY = "";

                SetCreationMode(ArcCreationMode.Start);
            }));
        }
    }
}
