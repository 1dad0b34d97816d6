/*
 * Freehand painting tool. A mouse press starts a WPF Path on the editor's paint surface, and each
 * drag step appends a polyline segment from the last recorded point. On release, the stroke is
 * accepted if the release point is on the canvas and discarded otherwise. A PaintCursor overlay
 * follows the pointer; its size is brush size times the viewer's scale factor and its shape comes
 * from the brush type in settings. Brush size changes, zoom inputs and zoom-all requests reset the
 * stroke and rebuild the cursor. Brush type changes that arrive during a stroke are deferred by a
 * flag until Reset. Cleanup detaches the settings and editor event handlers.
 */
using Quaneren.Presentation.Core.Inputs.Profiles.Keyboard;
using Quaneren.Presentation.Core.Inputs.Profiles.Mouse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core.Geometry;
using Quaneren.Core.Imaging;
using Quaneren.Presentation.Core.Editors.Actions;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Inputs;
using Quaneren.Presentation.Core.Inputs.Profiles;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Imaging.Tools;
using Plugin.HideShot.Editor.Tools.Painting;
using Plugin.HideShot.Properties;
using Plugin.HideShot.Settings;
using Color = System.Windows.Media.Color;

namespace Plugin.HideShot.Editor.Tools
{
    public class PaintTool : ProfileTool
    {
        /// <summary>
        /// Cleared when a press arrives and set back by Reset. While it is false, brush type
        /// changes are deferred, so a stroke in progress keeps a single shape.
        /// </summary>
        public bool CanChangeSettings { get; private set; } = true;

        public PaintTool(IHidePerimeterEditor editor, IHideShotSettings settings)
            : base(editor)
        {
            _hideEditor = editor;
            Settings = settings;

            // The system cursor is hidden because the PaintCursor shapes stand in for it.
            SetViewCursor(Cursors.None);
            SetStatusText(Resources.FreehandToolStatus);

            // BrushType must be set before the cursor is built below, since PaintCursor picks its
            // shape from it.
            UpdateType();
            Settings.PaintToolBrushTypeChanged += Settings_PaintToolBrushTypeChanged;
            Settings.PaintBrushSizeChanged += Settings_PaintBrushSizeChanged;

            // Created hidden at the origin; the first mouse move shows it and moves it to the
            // pointer.
            _cursor = new PaintCursor(Canvas, new Point(0, 0), BrushType, StrokeWidth, false);
            _cursor.AddToCanvas(Editor.Overlay);

            _hideEditor.ZoomAllRequested += Editor_ZoomAllRequested;
        }

        /// <summary>
        /// Stroke width in view units, read fresh on each call so a new stroke or cursor picks up
        /// the current zoom; e.g. brush size 20 at scale factor 0.5 gives 10.
        /// </summary>
        public double StrokeWidth => Settings.PaintBrushSize * Editor.Canvas.Viewer.ScaleFactor;

        /// <summary>
        /// Maps the recorded view points to canvas coordinates through GetCanvasPoint, lazily over
        /// the live list, so enumerating after Reset yields nothing.
        /// </summary>
        public IEnumerable<Point2d> CanvasPoints => _points.Select(p => GetCanvasPoint(p.ToVector2()));

        public IEnumerable<Point2d> Points => _points.Select(p => p.ToPoint());

        public BrushType BrushType { get; private set; }

        public Point MouseDownPoint { get; private set; }

        private Point TrackedPoint { get; set; }

        /// <summary>
        /// View-space points of the current stroke in input order; the first is always the
        /// mouse-down point.
        /// </summary>
        private readonly List<Point> _points = new List<Point>();

        /// <summary>
        /// Stroke color for new paths; subclasses override it to paint with a different color.
        /// </summary>
        protected virtual Color SelectedPaintColor => Settings.SelectedPaintColor;
        protected readonly IHideShotSettings Settings;

        private void UpdateType() => BrushType = Settings.PaintToolBrushType;

        #region Input Handling
        private void HandleMouseUp(ProfileData data)
        {
            // Only a release inside the canvas bounds keeps the stroke; otherwise Reset removes
            // the drawn path and clears the points.
            if (ValidatePoint(Editor.InputEventManager.ReleasePoint))
            {
                Accept();
                return;
            }
            Reset();
        }

        private bool HandleMouseDown(ProfileData data)
        {
            // Cleared before the bounds check, so a press outside the canvas also defers brush
            // type changes until the next Reset.
            CanChangeSettings = false;
            if (!ValidatePoint(Editor.InputEventManager.ClickPoint))
                return false;

            MouseDownPoint = Editor.InputEventManager.ClickPoint;
            _points.Add(MouseDownPoint);

            // Builds an open figure that starts with a one-point polyline at the press point; drag
            // steps add further segments to this same figure.
            _geometry = new PathGeometry { Figures = new PathFigureCollection { new PathFigure(MouseDownPoint, new List<PathSegment> { new PolyLineSegment(new[] { MouseDownPoint }, true) }, false) } };

            // Drops any path still held from a previous stroke before creating the new one, so
            // only one in-progress path is on the paint surface.
            if (_path != null)
                _hideEditor.PaintSurface.Children.Remove(_path);

            // Circle brushes get round joins and caps, and square brushes get miter joins and
            // square caps, matching the outline shape PaintCursor draws.
            _path = new System.Windows.Shapes.Path
            {
                Fill = Brushes.Transparent,
                Stroke = new SolidColorBrush(SelectedPaintColor),
                StrokeLineJoin = BrushType == BrushType.Circle ? PenLineJoin.Round : PenLineJoin.Miter,
                StrokeThickness = StrokeWidth,
                StrokeEndLineCap = BrushType == BrushType.Circle ? PenLineCap.Round : PenLineCap.Square,
                StrokeStartLineCap = BrushType == BrushType.Circle ? PenLineCap.Round : PenLineCap.Square,
                Data = _geometry
            };
            _hideEditor.PaintSurface.Children.Add(_path);
            return true;
        }

        private bool HandleMouseDownMove(ProfileData data)
        {
            // The cursor follows the pointer even when this move is then rejected.
            UpdateTrackedPointAndCursor(data);

            // Needs a started stroke: with no recorded points, because the press was outside the
            // canvas or Reset ran, the move is ignored.
            if (!ValidatePointOnMouseDownMove())
                return false;

            // Leaving the visible view abandons the whole stroke rather than clipping it.
            if (_hideEditor.IsOutsideView(TrackedPoint))
            {
                Reset();
                return false;
            }

            var previousPoint = _points[_points.Count - 1];
            _points.Add(TrackedPoint);

            // Each step adds a separate two-point segment from the previous point; e.g. points A,
            // B, C yield segments A to B and B to C after the initial one-point segment at A.
            _geometry.Figures[0].Segments.Add(new PolyLineSegment(new[] { previousPoint, TrackedPoint }, true));

            return true;
        }

        private bool ValidatePointOnMouseDownMove()
        {
            return ValidatePoint(TrackedPoint) && _points.Any();
        }

        private void HandleMouseMove(ProfileData data)
        {
            UpdateTrackedPointAndCursor(data);
        }

        private void UpdateTrackedPointAndCursor(ProfileData data)
        {
            TrackedPoint = Editor.InputEventManager.TrackedPoint;
            _cursor.Visibility = Visibility.Visible;
            _cursor.Center = TrackedPoint;
        }

        /// <summary>
        /// Zoom changes scale StrokeWidth, so any stroke in progress is dropped and the cursor is
        /// rebuilt at the new size.
        /// </summary>
        private void HandleZoomLevelChanged(ProfileData data)
        {
            Reset();
            UpdateCursor();
        }

        private bool ValidatePoint(Point point)
        {
            // The view point is converted to canvas coordinates before it is tested against
            // Canvas.Bounds.
            return Canvas.Bounds.Contains(GetCanvasPoint(point.ToVector2()).ToVector2());
        }

        private void HandleBack(ProfileData data)
        {
            Cancel();
        }

        /// <summary>
        /// Each profile carries an action id that GetAction resolves. The two MouseMove profiles
        /// differ only in the extra button state argument. Escape comes either from the Escape key
        /// or from a mouse-down whose first two button states are the reverse of the MouseDown
        /// profile.
        /// </summary>
        protected override IEnumerable<Profile> GetProfiles()
        {
            yield return new MouseProfile("MouseDown", MouseEvent.MouseDown, MouseButtonState.Pressed, MouseButtonState.Released);
            yield return new MouseProfile("MouseUp", MouseEvent.MouseUp, MouseButtonState.Released, MouseButtonState.Released);
            yield return new MouseProfile("MouseMove", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released);
            yield return new MouseProfile("MouseMove", MouseEvent.MouseMove, MouseButtonState.Released, MouseButtonState.Released, MouseButtonState.Pressed);
            yield return new MouseProfile("MouseDownMove", MouseEvent.MouseMove, MouseButtonState.Pressed, MouseButtonState.Released);
            yield return new KeyProfile("Escape", Key.Escape, KeyState.Down);
            yield return new MouseProfile("Escape", MouseEvent.MouseDown, MouseButtonState.Released, MouseButtonState.Pressed);

            // The standard zoom inputs are appended so the tool can reset its stroke when the zoom
            // level changes.
            foreach (var p in StandardActionInputs.GetProfiles("ZoomAll"))
                yield return p;
            foreach (var p in StandardActionInputs.GetProfiles("ZoomIn"))
                yield return p;
            foreach (var p in StandardActionInputs.GetProfiles("ZoomOut"))
                yield return p;
            foreach (var p in StandardActionInputs.GetProfiles("ZoomSelected"))
                yield return p;
        }

        /// <summary>
        /// Maps each id from GetProfiles to a handler, wrapping the bool-returning handlers in
        /// lambdas so they fit Action; an unknown id throws InvalidOperationException.
        /// </summary>
        protected override Action<ProfileData> GetAction(string id)
        {
            switch (id)
            {
                case "MouseDown":
                    return d => HandleMouseDown(d);
                case "MouseMove":
                    return HandleMouseMove;
                case "Escape":
                    return HandleBack;
                case "MouseUp":
                    return HandleMouseUp;
                case "MouseDownMove":
                    return d => HandleMouseDownMove(d);
                case "ZoomAll":
                case "ZoomIn":
                case "ZoomOut":
                case "ZoomSelected":
                    return HandleZoomLevelChanged;
                default:
                    throw new InvalidOperationException($"No action for input id: {id}");
            }
        }
        #endregion

        /// <summary>
        /// During a stroke the change is only flagged, and Reset applies it once the stroke ends.
        /// </summary>
        private void Settings_PaintToolBrushTypeChanged(object sender, EventArgs e)
        {
            if (!CanChangeSettings)
            {
                _changeBrushOnReset = true;
                return;
            }
            UpdateBrushTypeAndCursor();
        }

        /// <summary>
        /// Size changes take the zoom path because both alter StrokeWidth; the handler ignores its
        /// data argument, so null is passed.
        /// </summary>
        private void Settings_PaintBrushSizeChanged(object sender, EventArgs e)
        {
            HandleZoomLevelChanged(null);
        }

        private void Editor_ZoomAllRequested(object sender, EventArgs e)
        {
            HandleZoomLevelChanged(null);
        }

        private void UpdateBrushTypeAndCursor()
        {
            UpdateType();
            UpdateCursor();
        }

        /// <summary>
        /// The cursor is replaced rather than resized because PaintCursor fixes its shape and size
        /// at construction; the new one is visible at the last tracked point.
        /// </summary>
        private void UpdateCursor()
        {
            _cursor.RemoveFromCanvas(Editor.Overlay);
            _cursor = new PaintCursor(Canvas, TrackedPoint, BrushType, StrokeWidth, true);
            _cursor.AddToCanvas(Editor.Overlay);
        }

        /// <summary>
        /// Ends any stroke. It re-enables settings changes, applies a deferred brush type, removes
        /// the current path from the paint surface and clears the points.
        /// </summary>
        public void Reset()
        {
            CanChangeSettings = true;
            if (_changeBrushOnReset)
            {
                _changeBrushOnReset = false;
                UpdateBrushTypeAndCursor();
            }
            _hideEditor.PaintSurface.Children.Remove(_path);
            _points.Clear();
            _path = null;
        }

        public override void Cleanup()
        {
            _hideEditor.ZoomAllRequested -= Editor_ZoomAllRequested;
            // Clears every child of the paint surface, not only the current path.
            _hideEditor.PaintSurface.Children.Clear();
            _cursor.RemoveFromCanvas(Editor.Overlay);
            Settings.PaintToolBrushTypeChanged -= Settings_PaintToolBrushTypeChanged;
            Settings.PaintBrushSizeChanged -= Settings_PaintBrushSizeChanged;
            base.Cleanup();
        }

        private readonly IHidePerimeterEditor _hideEditor;
        private bool _changeBrushOnReset = false;

        /// <summary>
        /// Replaced whenever size, zoom or brush type change; the old instance is always removed
        /// from the overlay first.
        /// </summary>
        private PaintCursor _cursor;
        private Path _path;
        private PathGeometry _geometry;
    }
}
