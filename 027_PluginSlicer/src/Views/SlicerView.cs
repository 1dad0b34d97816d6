/*
 * Draws the pattern's entities as one path per layer on the canvas, all sharing a single
 * MatrixTransform, and draws the slice lines on the overlay in view coordinates. Both layers are
 * driven by _scale and _offset, and UpdateTransform carries every change of those into the pattern
 * matrix and the line positions. The mouse handlers hooked in OnApplyTemplate work as a small
 * state machine: the middle button pans, and a left press on a slice that is not read-only starts
 * a drag. While dragging, positions are previewed from the model, then committed through the
 * context on release, or the selection is toggled if nothing moved. Setting the context or
 * applying a template rebuilds both layers. The fit to the view is deferred through
 * _zoomAllPending until bounds and a size exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Quaneren.Core;
using Quaneren.Core.Entities;
using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;
using Quaneren.Core.Slicer;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Plugin.Slicer.Events;
using Plugin.Slicer.Themes;
using Canvas = System.Windows.Controls.Canvas;
using Point = System.Windows.Point;

namespace Plugin.Slicer.Views
{
    /// <summary>
    /// The slice canvas: draws the pattern and a line for each slice of the context's model. An
    /// inner line is dragged to move it (pushing its unlocked neighbours as the model allows),
    /// clicked to select it and double-clicked to lock or unlock it. The wheel zooms about the
    /// mouse and the middle button pans. Pattern coordinates have Y up.
    /// </summary>
    [TemplatePart(Name = SlicerViewParts.View, Type = typeof(Border))]
    [TemplatePart(Name = SlicerViewParts.Canvas, Type = typeof(Canvas))]
    [TemplatePart(Name = SlicerViewParts.Overlay, Type = typeof(Canvas))]
    public class SlicerView : Control
    {
        /// <summary>
        /// A line counts as under the mouse within this many pixels.
        /// </summary>
        private const double HitDistance = 4;

        private const float DefaultZoomFactor = 1.25f;

        /// <summary>
        /// Holds one Line per slice of the last BuildSliceLines. RefreshSlices skips any slice
        /// missing from it.
        /// </summary>
        private readonly Dictionary<Slice, Line> _lines = new Dictionary<Slice, Line>();
        /// <summary>
        /// Every pattern path shares this transform, so setting its Matrix moves all of them
        /// without rebuilding their geometry.
        /// </summary>
        private readonly MatrixTransform _patternTransform = new MatrixTransform();
        private SlicerWindowContext _context;
        private Border _view;
        private Canvas _canvas;
        private Canvas _overlay;
        private double _scale = 1;
        private Vector _offset;
        private RectangularBounds _bounds;
        private Slice _hoveredSlice;
        private Slice _movingSlice;
        /// <summary>
        /// The positions previewed during a drag, indexed like Slices. It is null when no drag is
        /// under way or when the mouse has not moved since the press.
        /// </summary>
        private List<double> _movedPositions;
        private PanMode _panMode = PanMode.None;
        private Point _lastPanPoint;
        /// <summary>
        /// Starts true so the first build fits the pattern to the view.
        /// </summary>
        private bool _zoomAllPending = true;

        static SlicerView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlicerView), new FrameworkPropertyMetadata(typeof(SlicerView)));
        }

        public SlicerView()
        {
            SizeChanged += SlicerView_SizeChanged;
        }

        public event EventHandler<MouseCoordinateChangedEventArgs> MousePositionChanged;

        public event EventHandler<SliceWidthChangedEventArgs> SliceWidthChanged;

        public SlicerWindowContext Context
        {
            get => _context;
            set
            {
                _context = value;
                _zoomAllPending = true;
                // BuildPattern sets _bounds, which RefreshSlices needs before it can place any
                // line, so it has to run first.
                BuildPattern();
                BuildSliceLines();
            }
        }

        /// <summary>
        /// Set while the slicing task runs (from its thread); the view takes no input meanwhile.
        /// </summary>
        public bool SlicingInProgress { get; set; }

        /// <summary>
        /// Without a context or model, the view shows no slices.
        /// </summary>
        private IReadOnlyList<Slice> Slices => (IReadOnlyList<Slice>)_context?.SlicerModel?.Slices ?? new List<Slice>();

        /// <summary>
        /// This is false when there is no model, so the lines are then laid out as for horizontal
        /// slicing.
        /// </summary>
        private bool IsVerticalSlicing => _context?.SlicerModel?.SliceDirection == AlignmentDirection.Vertical;

        public override void OnApplyTemplate()
        {
            // Unhooks from the previous template's border, so a template applied again does not
            // leave handlers attached twice.
            DetachView();
            base.OnApplyTemplate();

            _view = GetTemplateChild(SlicerViewParts.View) as Border;
            _canvas = GetTemplateChild(SlicerViewParts.Canvas) as Canvas;
            _overlay = GetTemplateChild(SlicerViewParts.Overlay) as Canvas;

            if (_view != null)
            {
                _view.MouseMove += View_MouseMove;
                _view.MouseDown += View_MouseDown;
                _view.MouseUp += View_MouseUp;
                _view.MouseWheel += View_MouseWheel;
                _view.MouseLeave += View_MouseLeave;
            }

            BuildPattern();
            BuildSliceLines();
        }

        /// <summary>
        /// Drops and redraws the lines of the model's slices.
        /// </summary>
        public void BuildSliceLines()
        {
            // Drag and hover state is cleared because the previous slices may no longer be in the
            // model. This happens even when the overlay is not yet available.
            _movingSlice = null;
            _movedPositions = null;
            _hoveredSlice = null;

            if (_overlay == null)
            {
                return;
            }

            _overlay.Children.Clear();
            _lines.Clear();
            foreach (var slice in Slices)
            {
                var line = new Line { SnapsToDevicePixels = true };
                _lines.Add(slice, line);
                _overlay.Children.Add(line);
            }

            RefreshSlices();
        }

        /// <summary>
        /// Places the slice lines and gives each the stroke of its state.
        /// </summary>
        public void RefreshSlices()
        {
            // The lines span the pattern bounds, so nothing can be placed before BuildPattern has
            // set them.
            if (_overlay == null || _bounds == null)
            {
                return;
            }

            var slices = Slices;
            for (var index = 0; index < slices.Count; index++)
            {
                var slice = slices[index];
                if (!_lines.TryGetValue(slice, out var line))
                {
                    continue;
                }

                // During a drag, the previewed position is drawn. The index check covers a preview
                // list shorter than Slices.
                var position = _movedPositions != null && index < _movedPositions.Count ? _movedPositions[index] : slice.Position;
                Point start, end;
                // In vertical slicing the position is an X value, and the line runs from the
                // bottom to the top of the bounds. Otherwise it is a Y value and the line runs
                // across the bounds.
                if (IsVerticalSlicing)
                {
                    start = ToView(new Point2d(position, _bounds.Min.Y));
                    end = ToView(new Point2d(position, _bounds.Max.Y));
                }
                else
                {
                    start = ToView(new Point2d(_bounds.Min.X, position));
                    end = ToView(new Point2d(_bounds.Max.X, position));
                }

                line.X1 = start.X;
                line.Y1 = start.Y;
                line.X2 = end.X;
                line.Y2 = end.Y;

                // A slice is drawn as moving if its preview differs from its committed position by
                // more than 0.0001. For example, dragging one slice from 10 to 12 that pushes its
                // neighbour dashes both lines, while the untouched slices stay solid.
                var mode = _movedPositions != null && Math.Abs(position - slice.Position) > 0.0001
                    ? LineDisplayMode.Moving
                    : slice == _hoveredSlice ? LineDisplayMode.Highlighted : LineDisplayMode.Normal;
                line.Stroke = GetSliceStroke(slice);
                line.StrokeThickness = mode == LineDisplayMode.Normal ? 1 : 2;
                line.StrokeDashArray = mode == LineDisplayMode.Moving ? new DoubleCollection { 4, 2 } : null;
            }
        }

        public void ZoomIn()
        {
            ZoomAbout(ViewCenter, ZoomFactor);
        }

        public void ZoomOut()
        {
            ZoomAbout(ViewCenter, 1 / ZoomFactor);
        }

        /// <summary>
        /// Fits the pattern into the view with a small margin.
        /// </summary>
        public void ZoomAll()
        {
            // If the view is not ready yet, the fit stays pending, so SizeChanged or the next
            // BuildPattern retries it.
            if (_bounds == null || ActualWidth <= 0 || ActualHeight <= 0)
            {
                _zoomAllPending = true;
                return;
            }

            _zoomAllPending = false;
            // The floor of 0.01 keeps a bounds of zero width or height, such as a single straight
            // line, from dividing by zero.
            var width = Math.Max(_bounds.Width, 0.01);
            var height = Math.Max(_bounds.Height, 0.01);
            // For example, bounds of 200 × 100 in an 800 × 600 view give min(4, 6) = 4, so the
            // scale is 3.6, leaving a 10% margin.
            _scale = 0.9 * Math.Min(ActualWidth / width, ActualHeight / height);
            var center = _bounds.Center;
            // This maps the bounds' centre to the view's centre. ToView of the centre gives X =
            // cx·s + W/2 − cx·s = W/2, and Y = −cy·s + H/2 + cy·s = H/2.
            _offset = new Vector(ActualWidth / 2 - center.X * _scale, ActualHeight / 2 + center.Y * _scale);
            UpdateTransform();
        }

        public void Cleanup()
        {
            DetachView();
            SizeChanged -= SlicerView_SizeChanged;
        }

        private float ZoomFactor
        {
            get
            {
                var factor = _context?.Settings.SettingsSource?.ZoomFactor ?? DefaultZoomFactor;
                // A setting of 1 or less is ignored, because 1 would not zoom at all and anything
                // below 1 would make ZoomIn zoom out.
                return factor > 1 ? factor : DefaultZoomFactor;
            }
        }

        private bool InvertZoomDirection => _context?.Settings.SettingsSource?.InvertZoomDirection ?? false;

        private Point ViewCenter => new Point(ActualWidth / 2, ActualHeight / 2);

        private Point ToView(Point2d point)
        {
            // The view's Y axis points down, so pattern Y is negated to keep the pattern's up
            // pointing up on screen. ToPattern below is the exact inverse.
            return new Point(point.X * _scale + _offset.X, -point.Y * _scale + _offset.Y);
        }

        private Point2d ToPattern(Point point)
        {
            return new Point2d((point.X - _offset.X) / _scale, -(point.Y - _offset.Y) / _scale);
        }

        private double ToPatternPosition(Point point)
        {
            var patternPoint = ToPattern(point);
            // This is the coordinate along which slices are positioned, the same one
            // Slice.Position holds.
            return IsVerticalSlicing ? patternPoint.X : patternPoint.Y;
        }

        private void ZoomAbout(Point viewPoint, double factor)
        {
            if (_bounds == null)
            {
                return;
            }

            var patternPoint = ToPattern(viewPoint);
            _scale *= factor;
            // The offset is chosen so the pattern point under viewPoint stays under it at the new
            // scale. For example, with scale 1 going to 2, the pattern point (10, 5) under view
            // point (110, 95) gives offset (90, 105), and ToView of (10, 5) is again (110, 95).
            _offset = new Vector(viewPoint.X - patternPoint.X * _scale, viewPoint.Y + patternPoint.Y * _scale);
            UpdateTransform();
        }

        private void UpdateTransform()
        {
            // This is the same mapping as ToView, with Y flipped by the −scale, so the transformed
            // paths and the lines placed in view coordinates stay in register.
            _patternTransform.Matrix = new Matrix(_scale, 0, 0, -_scale, _offset.X, _offset.Y);
            RefreshSlices();
        }

        private void DetachView()
        {
            if (_view == null)
            {
                return;
            }

            _view.MouseMove -= View_MouseMove;
            _view.MouseDown -= View_MouseDown;
            _view.MouseUp -= View_MouseUp;
            _view.MouseWheel -= View_MouseWheel;
            _view.MouseLeave -= View_MouseLeave;
        }

        /// <summary>
        /// One path per layer, in the colour of the layer's tool; discrete entities are marked by
        /// a small cross at their centre.
        /// </summary>
        private void BuildPattern()
        {
            if (_canvas == null || _context == null)
            {
                return;
            }

            _canvas.Children.Clear();
            var pattern = _context.Pattern;
            var toolMap = _context.SlicerModel.ToolMap;
            // An empty pattern gets a unit square, so zooming and the slice lines still have
            // extents.
            _bounds = pattern.Entities.Count > 0 ? pattern.GetBounds() : new RectangularBounds(new Point2d(0, 0), new Point2d(1, 1));
            // The tolerance is 1/2000 of the larger side with a floor of 0.001, and the marks are
            // 1/200 of it with a floor of 0.01. For a pattern 400 wide, that gives a tolerance of
            // 0.2 and a mark size of 2.
            var tolerance = new PositiveDouble(Math.Max(Math.Max(_bounds.Width, _bounds.Height) / 2000, 0.001));
            var markSize = Math.Max(Math.Max(_bounds.Width, _bounds.Height) / 200, 0.01);

            // Entities without a layer form their own group under a null key.
            foreach (var layerEntities in pattern.Entities.GroupBy(e => e.Layer))
            {
                // The geometry is kept in pattern coordinates and mapped to the view only through
                // the shared transform.
                var geometry = new StreamGeometry { Transform = _patternTransform };
                using (var context = geometry.Open())
                {
                    foreach (var entity in layerEntities)
                    {
                        switch (entity)
                        {
                            case ContinuousEntity continuous:
                                var points = continuous.GetPoly(tolerance).Points.Select(p => new Point(p.X, p.Y)).ToList();
                                // A flattened entity with fewer than two points has no segment to
                                // draw, so it is skipped.
                                if (points.Count < 2)
                                {
                                    continue;
                                }

                                // Figures are open and unfilled, so closed entities are still
                                // drawn only as outlines.
                                context.BeginFigure(points[0], false, false);
                                context.PolyLineTo(points.Skip(1).ToList(), true, false);
                                break;
                            case DiscreteEntity discrete:
                                var c = discrete.Center;
                                context.BeginFigure(new Point(c.X - markSize, c.Y), false, false);
                                context.LineTo(new Point(c.X + markSize, c.Y), true, false);
                                context.BeginFigure(new Point(c.X, c.Y - markSize), false, false);
                                context.LineTo(new Point(c.X, c.Y + markSize), true, false);
                                break;
                        }
                    }
                }

                // A null layer, or a layer with no tool in the map, is drawn in the control's
                // Foreground.
                var stroke = layerEntities.Key != null && toolMap.ContainsKey(layerEntities.Key)
                    ? (Brush)new SolidColorBrush(toolMap[layerEntities.Key].Color)
                    : Foreground;
                _canvas.Children.Add(new Path { Data = geometry, Stroke = stroke, StrokeThickness = 1 });
            }

            // The first build fits the pattern. Later builds keep the current zoom and just
            // reapply the transform, which also places the lines.
            if (_zoomAllPending)
            {
                ZoomAll();
            }
            else
            {
                UpdateTransform();
            }
        }

        private Brush GetSliceStroke(Slice slice)
        {
            string key;
            // Read-only takes precedence over locked, and locked over plain. Selection only picks
            // the variant within locked or plain.
            if (slice.IsReadOnly)
            {
                key = AssetResourceKeys.SliceReadOnlyStroke;
            }
            else if (slice.IsLocked)
            {
                key = slice.IsSelected ? AssetResourceKeys.SliceLockedSelectedStroke : AssetResourceKeys.SliceLockedStroke;
            }
            else
            {
                key = slice.IsSelected ? AssetResourceKeys.SliceSelectedStroke : AssetResourceKeys.SliceStroke;
            }

            // If the theme has no brush under the key, the Foreground is used.
            return TryFindResource(key) as Brush ?? Foreground;
        }

        /// <summary>
        /// The slice whose line is nearest the point, if within the hit distance.
        /// </summary>
        private Slice GetSliceAt(Point viewPoint)
        {
            var position = ToPatternPosition(viewPoint);
            // The distance is measured in pixels, as pattern distance times scale. At scale 2, a
            // slice 1.5 away is 3 pixels off and counts as a hit.
            return Slices.Where(s => Math.Abs(s.Position - position) * _scale <= HitDistance)
                         .OrderBy(s => Math.Abs(s.Position - position))
                         .FirstOrDefault();
        }

        /// <summary>
        /// Reports the widths of the strips on both sides of the slice at the index.
        /// </summary>
        private void RaiseSliceWidthChanged(IReadOnlyList<double> positions, int index)
        {
            // Only inner slices have a strip on both sides. For positions 0, 10, 25 and index 1,
            // the widths reported are 10 and 15.
            if (index <= 0 || index >= positions.Count - 1)
            {
                return;
            }

            SliceWidthChanged?.Invoke(this, new SliceWidthChangedEventArgs(positions[index] - positions[index - 1], positions[index + 1] - positions[index]));
        }

        private void View_MouseMove(object sender, MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            var patternPoint = ToPattern(point);
            // The coordinate is reported on every move, even while slicing runs or a pan is under
            // way.
            MousePositionChanged?.Invoke(this, new MouseCoordinateChangedEventArgs(new Point(patternPoint.X, patternPoint.Y)));

            if (_panMode == PanMode.Panning)
            {
                // The offset moves by the mouse's delta, so the pattern follows the cursor.
                // Panning stays allowed while slicing runs.
                _offset += point - _lastPanPoint;
                _lastPanPoint = point;
                UpdateTransform();
                return;
            }

            if (SlicingInProgress || _context == null)
            {
                return;
            }

            if (_movingSlice != null)
            {
                // The model works out every slice position from the dragged one, with no outer
                // limit given here.
                _movedPositions = _context.SlicerModel.NewSlicePositionsForMovedSlice(_movingSlice, ToPatternPosition(point), double.MinValue, double.MaxValue);
                RaiseSliceWidthChanged(_movedPositions, Slices.ToList().IndexOf(_movingSlice));
                RefreshSlices();
                return;
            }

            var hovered = GetSliceAt(point);
            // The cursor and the redraw are updated only when the hovered slice changes. Read-only
            // slices get no resize cursor.
            if (hovered != _hoveredSlice)
            {
                _hoveredSlice = hovered;
                Cursor = hovered != null && !hovered.IsReadOnly
                    ? IsVerticalSlicing ? Cursors.SizeWE : Cursors.SizeNS
                    : null;
                RefreshSlices();
            }

            if (hovered != null)
            {
                // While hovering, the widths come from the committed positions.
                RaiseSliceWidthChanged(Slices.Select(s => s.Position).ToList(), Slices.ToList().IndexOf(hovered));
            }
        }

        private void View_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _view.Focus();
            var point = e.GetPosition(this);

            if (e.ChangedButton == MouseButton.Middle)
            {
                _panMode = PanMode.Panning;
                _lastPanPoint = point;
                // Capturing the mouse keeps the moves arriving while the pointer is outside the
                // view during a pan.
                _view.CaptureMouse();
                Cursor = Quaneren.Presentation.Core.CursorsPlus.Grabbing.Cursor;
                return;
            }

            if (e.ChangedButton != MouseButton.Left || SlicingInProgress || _context == null)
            {
                return;
            }

            var slice = GetSliceAt(point);
            if (slice == null)
            {
                // A left click on empty space deselects every slice.
                _context.SlicerModel.DeselectAllSlices();
                RefreshSlices();
                return;
            }

            // The first click of a double-click has already gone through the drag path, so its
            // release toggled the selection before this second press toggles the lock.
            if (e.ClickCount == 2)
            {
                _context.SlicerModel.ToggleSliceLock(slice);
                RefreshSlices();
                return;
            }

            // Pressing on a read-only slice starts no drag, and its release therefore changes
            // nothing.
            if (!slice.IsReadOnly)
            {
                _movingSlice = slice;
                _movedPositions = null;
                _view.CaptureMouse();
            }
        }

        private void View_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Middle && _panMode == PanMode.Panning)
            {
                _panMode = PanMode.None;
                _view.ReleaseMouseCapture();
                Cursor = null;
                return;
            }

            if (e.ChangedButton != MouseButton.Left || _movingSlice == null)
            {
                return;
            }

            // The drag state is cleared before committing, so the final RefreshSlices draws the
            // committed positions.
            var slice = _movingSlice;
            var positions = _movedPositions;
            _movingSlice = null;
            _movedPositions = null;
            _view.ReleaseMouseCapture();

            // A drag counts as a move only if some slice is more than 0.0001 from its committed
            // position. Otherwise the press is treated as a click and toggles the selection.
            if (positions != null && positions.Where((p, i) => Math.Abs(p - Slices[i].Position) > 0.0001).Any())
            {
                _context.SetSlicePositions(positions);
            }
            else
            {
                _context.SlicerModel.ToggleSliceSelection(slice);
            }

            RefreshSlices();
        }

        private void View_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A forward wheel turn (Delta ≥ 0) zooms in unless the setting inverts the direction.
            // The != acts as an exclusive or.
            var zoomIn = e.Delta >= 0 != InvertZoomDirection;
            ZoomAbout(e.GetPosition(this), zoomIn ? ZoomFactor : 1 / ZoomFactor);
        }

        private void View_MouseLeave(object sender, MouseEventArgs e)
        {
            // The hover is kept during a drag, because the capture keeps delivering moves.
            if (_hoveredSlice == null || _movingSlice != null)
            {
                return;
            }

            _hoveredSlice = null;
            Cursor = null;
            RefreshSlices();
        }

        private void SlicerView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Carries out a fit that was deferred because the view had no size yet.
            if (_zoomAllPending)
            {
                ZoomAll();
            }
        }
    }
}
