/*
 * Implements an interactive ruler on the pattern canvas. A click anchors a WPF Line overlay at the
 * pointer, and mouse moves drag its end point. Each move recomputes DeltaX, DeltaY, Length and
 * Angle for the bound ToolPanelView, whose commands copy those values to the clipboard. Input ids
 * from GetProfiles are routed through GetAction to private handlers that share _isMeasuring,
 * _trackedPosition and the overlay line. Holding Ctrl collects snappable geometry handles, and the
 * snapping handlers then pull the start or end point onto the nearest handle within tolerance. A
 * second click stops measuring but leaves the line visible until the next start or Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Quaneren.Core.Geometry;
using Quaneren.Presentation.Core.Clipboard;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using Quaneren.Presentation.Core.Properties;
using Quaneren.Presentation.Core.VisualModel;
using Quaneren.Presentation.Core.VisualModel.Handles;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.Presentation.Core.PatternEditing.Tools.Actions.Measure
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public sealed class Tool : ContentTool
    {
        /// <summary>
        /// Each id ties an input profile in GetProfiles to its handler in GetAction, and ActionIds
        /// lists all six. A new id needs an entry in all three places.
        /// </summary>
        public static readonly string StartMeasuringId = "StartMeasuring";
        public static readonly string StartMeasuringWithSnappingId = "StartMeasuringWithSnapping";
        public static readonly string EnableSnappingId = "EnableSnapping";
        public static readonly string DisableSnappingId = "DisableSnapping";
        public static readonly string ChangeMeasurePointId = "ChangeMeasurePoint";
        public static readonly string ChangeMeasurePointWithSnappingId = "ChangeMeasurePointWithSnappingId";

        public Tool(IToolHost host, Branch branch)
            : base(host, branch)
        {
            host.DeselectAll();
            Host.SetViewCursor(Cursors.Cross);
        }

        /// <summary>
        /// Undoes the tool's canvas state before the base cleanup. Snapping handles go back to
        /// their normal visibility, and the measuring line overlay is removed if one was ever
        /// built.
        /// </summary>
        public override void Cleanup()
        {
            ClearSnappingHandles();
            if (_measuringLine != null)
            {
                Host.RemoveCanvasOverlay(_measuringLine);
            }

            Host.SetViewCursor(@"");
            base.Cleanup();
        }

        public override string Name
        {
            get { return Resources.MeasureTool; }
        }

        public override string Description
        {
            get { return Resources.MeasureToolDescription; }
        }

        public override object View
        {
            // Built once on first access. Its DataContext is this tool, so the panel binds to the
            // measurement properties and copy commands here.
            get { return _view ?? (_view = new ToolPanelView { DataContext = this }); }
        }

        public override string ImageName
        {
            get { return @"Ruler"; }
        }

        protected override bool CanAccept()
        {
            return false;
        }

        #region Mode Actions - Straight Measuring

        /// <summary>
        /// Creates a zero-length line with both ends at the canvas position of the given point.
        /// UpdateEndPoint later moves only X2/Y2, so X1/Y1 stay as the anchor. The stroke follows
        /// the host's MeasureLineStrokeBrush, and the thickness comes from the canvas manager's
        /// zoom binding.
        /// </summary>
        private void BuildMeasureLine(Point point)
        {
            var measuringPosition = Host.CanvasManager.GetPosition(point);
            _measuringLine = new Line
            {
                X1 = measuringPosition.X,
                Y1 = measuringPosition.Y,
                X2 = measuringPosition.X,
                Y2 = measuringPosition.Y
            };

            _measuringLine.SetBinding(Shape.StrokeProperty, new Binding(@"MeasureLineStrokeBrush") { Source = Host });
            _measuringLine.SetBinding(Shape.StrokeThicknessProperty, Host.CanvasManager.MakeZoomThicknessBinding());
            Host.AddCanvasOverlay(_measuringLine);
        }

        /// <summary>
        /// Acts as a toggle. While measuring, the click only freezes the current line. Otherwise
        /// any previous line is removed before a new one is anchored at the last tracked pointer
        /// position. The removal must come first because BuildMeasureLine overwrites
        /// _measuringLine, which would otherwise leave the old overlay on the canvas with no
        /// reference left to remove it.
        /// </summary>
        private void StartMeasuring(ProfileData data)
        {
            if (_isMeasuring)
            {
                _isMeasuring = false;
                return;
            }

            if (_measuringLine != null)
            {
                Host.RemoveCanvasOverlay(_measuringLine);
            }

            BuildMeasureLine(_trackedPosition);
            _isMeasuring = true;
        }

        #endregion

        #region Mode Actions - Snapping Measuring

        /// <summary>
        /// Returns the view position of the closest snappable handle whose distance from point is
        /// within Host.SnappingTolerances.Snapping. It returns point itself when no handle
        /// qualifies or the list is empty. As a side effect it shows handles within the Visibility
        /// tolerance and hides the rest. For example, with Visibility 20 and Snapping 8, handles at
        /// distances 5, 6 and 15 are all shown and the one at 5 wins, while a handle at 30 is
        /// hidden. A tie keeps the earlier handle because the comparison is strict.
        /// </summary>
        private Point GetSnapPoint(Point point)
        {
            if (_snappingHandles.Count == 0)
            {
                return point;
            }

            var snapDistance = Double.PositiveInfinity;
            Point? snapPoint = null;
            foreach (var handle in _snappingHandles)
            {
                // Distances are taken against the handle's view position, so point must be in the
                // same coordinates, and a snapped result is returned in them too.
                var handlePoint = Host.CanvasManager.GetViewPosition(handle.Point);
                var handleVector = point - handlePoint;
                if (handleVector.Length > Host.SnappingTolerances.Visibility)
                {
                    handle.Hide();
                }
                else
                {
                    handle.Show();
                    Host.CanvasManager.UpdateHandleDisplay(handle);
                    if (handleVector.Length <= Host.SnappingTolerances.Snapping && handleVector.Length < snapDistance)
                    {
                        snapDistance = handleVector.Length;
                        snapPoint = handlePoint;
                    }
                }
            }

            return snapPoint ?? point;
        }

        /// <summary>
        /// Same toggle as StartMeasuring, but the anchor is read fresh from Host.TrackedPosition
        /// and moved onto a nearby snapping handle when one is in range.
        /// </summary>
        private void StartMeasuringWithSnapping(ProfileData data)
        {
            if (_isMeasuring)
            {
                _isMeasuring = false;
                return;
            }

            if (_measuringLine != null)
            {
                Host.RemoveCanvasOverlay(_measuringLine);
            }

            BuildMeasureLine(GetSnapPoint(Host.TrackedPosition));
            _isMeasuring = true;
        }

        /// <summary>
        /// Runs when either Ctrl key goes down. Handles of every interactable visual are made
        /// available but each one is hidden, and only those with CanSnap are collected.
        /// GetSnapPoint later shows the ones near the pointer. If a line is being drawn, its end
        /// point is re-snapped at once, and the cursor becomes the snap cursor when snapping moved
        /// the point.
        /// </summary>
        private void SetupSnappingHandles(ProfileData data)
        {
            // Emptied first so that a second call does not collect the same handles twice.
            _snappingHandles.Clear();

            foreach (var visual in Host.Visuals.Interactable)
            {
                visual.ShowHandles();
                foreach (var handle in visual.Handles)
                {
                    handle.Hide();
                    if (!handle.CanSnap)
                    {
                        continue;
                    }

                    _snappingHandles.Add(handle);
                    Host.CanvasManager.UpdateHandleDisplay(handle);
                }
            }

            if (_isMeasuring)
            {
                _snappedPosition = GetSnapPoint(_trackedPosition);
                var cursor = _snappedPosition == _trackedPosition
                    ? Cursors.Cross
                    : Host.GetCursor(@"Resources/Cursors/SnapSearch.cur");
                Host.SetViewCursor(cursor);
                UpdateEndPoint(_snappedPosition);
            }
        }

        /// <summary>
        /// Restores handle display after snapping. Each visual's handles are hidden, then every
        /// handle that SnappingHandle.Is recognizes stays hidden while all the others are shown
        /// again.
        /// </summary>
        private void ClearSnappingHandles()
        {
            _snappingHandles.Clear();

            foreach (var visual in Host.Visuals.Interactable)
            {
                visual.HideHandles(true);
                foreach (var handle in visual.Handles.ToArray())
                {
                    if (SnappingHandle.Is(handle))
                    {
                        handle.Hide();
                    }
                    else
                    {
                        handle.Show();
                    }
                }
            }
        }

        /// <summary>
        /// Runs when either Ctrl key is released. Snapping is dropped, and an active line's end
        /// point jumps back from the snapped spot to the raw tracked position.
        /// </summary>
        private void ClearSnappingHandles(ProfileData data)
        {
            ClearSnappingHandles();

            Host.SetViewCursor(Cursors.Cross);

            if (_isMeasuring)
            {
                Host.SetViewCursor(Cursors.Cross);
                UpdateEndPoint(_trackedPosition);
            }
        }

        #endregion

        #region Mode Actions - Change Measuring Point

        /// <summary>
        /// Moves the line's second end to the canvas position of point and recomputes the readouts
        /// from end minus anchor. For example, an anchor at (10, 20) and an end at (13, 16) give
        /// DeltaX 3 and DeltaY -4, with Length taken from diff.Abs() and Angle from diff.Angle.
        /// Does nothing before the first line exists.
        /// </summary>
        private void UpdateEndPoint(Point point)
        {
            if (_measuringLine == null)
            {
                return;
            }

            var measuringPosition = Host.CanvasManager.GetPosition(point);
            _measuringLine.X2 = measuringPosition.X;
            _measuringLine.Y2 = measuringPosition.Y;

            var start = new Point2d(_measuringLine.X1, _measuringLine.Y1);
            var end = new Point2d(_measuringLine.X2, _measuringLine.Y2);
            var diff = end - start;
            // The backing fields are written directly, so DeltaX, DeltaY and Length raise their
            // change notifications explicitly below on every call. Angle goes through its setter,
            // which raises only when the value differs.
            _deltaX = diff.X;
            _deltaY = diff.Y;
            _length = diff.Abs();
            Angle = diff.Angle;

            RaisePropertyChanged(() => DeltaX);
            RaisePropertyChanged(() => DeltaY);
            RaisePropertyChanged(() => Length);
        }

        /// <summary>
        /// Handles plain mouse moves. The pointer is always recorded so a later click anchors at
        /// it, but the line follows only while measuring.
        /// </summary>
        private void ChangeMeasurePoint(ProfileData data)
        {
            _trackedPosition = Host.TrackedPosition;
            if (_isMeasuring)
            {
                UpdateEndPoint(_trackedPosition);
            }
        }

        /// <summary>
        /// Handles Ctrl-held mouse moves. It records the raw pointer and snaps it, then shows the
        /// snap cursor whenever the snapped point differs from the raw one, even when no line is
        /// being drawn.
        /// </summary>
        private void ChangeMeasurePointWithSnapping(ProfileData data)
        {
            _trackedPosition = Host.TrackedPosition;
            _snappedPosition = GetSnapPoint(_trackedPosition);
                var cursor = _snappedPosition == _trackedPosition
                    ? Cursors.Cross
                    : Host.GetCursor(@"Resources/Cursors/SnapSearch.cur");
            Host.SetViewCursor(cursor);

            if (_isMeasuring)
            {
                UpdateEndPoint(_snappedPosition);
            }
        }

        #endregion

        #region IToolInputs

        /// <summary>
        /// Yields the input bindings for one action id, and nothing for an unknown id. Snapping
        /// toggles when either Ctrl key goes down or up. ChangeMeasurePoint has two move profiles
        /// that differ only in the first button state, so the end point follows the mouse whether
        /// that button is up or down.
        /// </summary>
        public override IEnumerable<Profile> GetProfiles(string id)
        {
            if (id == StartMeasuringId)
            {
                yield return new MouseProfile(StartMeasuringId, MouseEvent.MouseDown, MouseButtonState.Pressed,
                    MouseButtonState.Released);
            }

            if (id == StartMeasuringWithSnappingId)
            {
                yield return new ModifierMouseProfile(StartMeasuringWithSnappingId, MouseEvent.MouseDown,
                    MouseButtonState.Pressed, MouseButtonState.Released,
                    new[] {Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One);
            }

            if (id == EnableSnappingId)
            {
                yield return new KeyProfile(EnableSnappingId, Key.LeftCtrl, KeyState.Down);
                yield return new KeyProfile(EnableSnappingId, Key.RightCtrl, KeyState.Down);
            }

            if (id == DisableSnappingId)
            {
                yield return new KeyProfile(DisableSnappingId, Key.LeftCtrl, KeyState.Up);
                yield return new KeyProfile(DisableSnappingId, Key.RightCtrl, KeyState.Up);
            }

            if (id == ChangeMeasurePointId)
            {
                yield return new MouseProfile(ChangeMeasurePointId, MouseEvent.MouseMove,
                    MouseButtonState.Released, MouseButtonState.Released);
                yield return new MouseProfile(ChangeMeasurePointId, MouseEvent.MouseMove,
                    MouseButtonState.Pressed, MouseButtonState.Released);
            }

            if (id == ChangeMeasurePointWithSnappingId)
            {
                yield return new ModifierMouseProfile(ChangeMeasurePointWithSnappingId, MouseEvent.MouseMove,
                    MouseButtonState.Released, MouseButtonState.Released,
                    new[] {Key.LeftCtrl, Key.RightCtrl}, ModifierKeyState.One);
            }
        }

        /// <summary>
        /// The DisableSnapping id resolves to the ClearSnappingHandles overload that takes
        /// ProfileData, which also resets the cursor and the end point. An unknown id throws
        /// instead of returning null.
        /// </summary>
        public override Action<ProfileData> GetAction(string id)
        {
            if (id == StartMeasuringId)
            {
                return StartMeasuring;
            }

            if (id == StartMeasuringWithSnappingId)
            {
                return StartMeasuringWithSnapping;
            }

            if (id == EnableSnappingId)
            {
                return SetupSnappingHandles;
            }

            if (id == DisableSnappingId)
            {
                return ClearSnappingHandles;
            }

            if (id == ChangeMeasurePointId)
            {
                return ChangeMeasurePoint;
            }

            if (id == ChangeMeasurePointWithSnappingId)
            {
                return ChangeMeasurePointWithSnapping;
            }

            throw new InvalidOperationException("No action for input id: " + id);
        }

        public override IEnumerable<string> ActionIds
        {
            get
            {
                yield return StartMeasuringId;
                yield return StartMeasuringWithSnappingId;
                yield return EnableSnappingId;
                yield return DisableSnappingId;
                yield return ChangeMeasurePointId;
                yield return ChangeMeasurePointWithSnappingId;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Readouts bound by the tool panel. The setters are private, and UpdateEndPoint is the
        /// only place that changes these values.
        /// </summary>
        public double DeltaX
        {
            get { return _deltaX; }
            private set { Set(() => DeltaX, ref _deltaX, value); }
        }

        public double DeltaY
        {
            get { return _deltaY; }
            private set { Set(() => DeltaY, ref _deltaY, value); }
        }

        public double Length
        {
            get { return _length; }
            private set { Set(() => Length, ref _length, value); }
        }

        public double Angle
        {
            get { return _angle; }
            private set { Set(() => Angle, ref _angle, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Formats with three decimals using the current culture, so 12.3456 becomes 12.346.
        /// </summary>
        private static void CopyToClipboard(double value)
        {
            ClipboardEx.SetText($"{value:F3}");
        }

        private void CopyDeltaX()
        {
            CopyToClipboard(_deltaX);
        }

        public RelayCommand CopyDeltaXCommand
        {
            // Commands are created lazily and reused. They copy the stored value, which stays zero
            // until a line has been measured.
            get { return _copyDeltaXCommand ?? (_copyDeltaXCommand = new RelayCommand(CopyDeltaX, false)); }
        }

        private void CopyDeltaY()
        {
            CopyToClipboard(_deltaY);
        }

        public RelayCommand CopyDeltaYCommand
        {
            get { return _copyDeltaYCommand ?? (_copyDeltaYCommand = new RelayCommand(CopyDeltaY, false)); }
        }

        private void CopyLength()
        {
            CopyToClipboard(_length);
        }

        public RelayCommand CopyLengthCommand
        {
            get { return _copyLengthCommand ?? (_copyLengthCommand = new RelayCommand(CopyLength, false)); }
        }

        private void CopyAngle()
        {
            CopyToClipboard(_angle);
        }

        public RelayCommand CopyAngleCommand
        {
            get { return _copyAngleCommand ?? (_copyAngleCommand = new RelayCommand(CopyAngle, false)); }
        }

        #endregion

        #region Fields

        /// <summary>
        /// True between a starting click and the next click. While it is true, mouse moves drag the
        /// line's end.
        /// </summary>
        private bool _isMeasuring;
        private Line _measuringLine;
        /// <summary>
        /// _trackedPosition is the last raw pointer position from the host, and _snappedPosition is
        /// its snapped counterpart. Both are in the space GetSnapPoint compares in.
        /// </summary>
        private Point _snappedPosition;
        private Point _trackedPosition;
        private ToolPanelView _view;

        private double _deltaX;
        private double _deltaY;
        private double _length;
        private double _angle;

        private RelayCommand _copyDeltaXCommand;
        private RelayCommand _copyDeltaYCommand;
        private RelayCommand _copyLengthCommand;
        private RelayCommand _copyAngleCommand;

        /// <summary>
        /// The handles GetSnapPoint searches. The list is filled on Ctrl down and emptied on Ctrl
        /// up and in Cleanup.
        /// </summary>
        private readonly List<GeometryHandle> _snappingHandles = new List<GeometryHandle>();

        #endregion
    }
}
