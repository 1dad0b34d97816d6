/*
 * Shows a background photo and a pattern's entities under two transforms. _world flips inch
 * coordinates (scaled by EntityGraphics.DPI) into a y-down content space whose origin is the
 * top-left of _bounds, and _view zooms and pans that content. UpdateTransform copies the same
 * chain into the GdiTransform2d the tools read, so each change of either matrix goes through it.
 * Mouse input is turned into Windows Forms buttons and rounded points for the current tool.
 * Pattern edits become AnonymousTasks on the Document, and each change ends in Invalidate, which
 * rebuilds every entity visual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using Quaneren.Core;
using Quaneren.Mathematics;

using Cursor = System.Windows.Forms.Cursor;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace Quaneren.UI.Wpf
{
    /// <summary>The name of the editor's selection tool.</summary>
    public static class Select
    {
        /// <summary>
        /// The key the constructor expects among the tools' names; the view starts with this tool
        /// and goes back to it when pan mode ends.
        /// </summary>
        public static string Name
        {
            get { return "Select"; }
        }
    }

    /// <summary>The name of the editor's pan tool.</summary>
    public static class Pan
    {
        /// <summary>
        /// Must equal the name of the PanTool for EnablePanMode to find it.
        /// </summary>
        public static string Name
        {
            get { return "Pan"; }
        }
    }

    /// <summary>
    /// The WPF pattern editor: a background photo, and over it the entities of the pattern being
    /// drawn (NewPattern), edited with the entity tools (select, pan, add/remove points, align,
    /// extend/trim). World units are inches with y up; on screen one inch is 96 units before the
    /// view's zoom and pan. It fills the panel it is placed in.
    /// </summary>
    public class EditorView : UserControl, IToolHost
    {
        /// <summary>Each wheel notch zooms by this factor.</summary>
        public const double ZoomFactor = 1.5;

        /// <summary>
        /// The transparent background makes empty parts of the root hit-testable, so the mouse
        /// handlers get events there too; clipping keeps zoomed content inside the control.
        /// </summary>
        private readonly Canvas _root = new Canvas { ClipToBounds = true, Background = Brushes.Transparent };
        private readonly Canvas _content = new Canvas();
        private readonly Canvas _entities = new Canvas();
        private readonly Canvas _photo = new Canvas();
        private readonly Image _image = new Image { Stretch = Stretch.Fill };
        /// <summary>
        /// The pan and zoom, applied to _content and so to the photo and entities together.
        /// </summary>
        private readonly MatrixTransform _view = new MatrixTransform();
        /// <summary>
        /// Inches times DPI to y-down content units; shared by _photo and _entities so both sit in
        /// the same world.
        /// </summary>
        private readonly MatrixTransform _world = new MatrixTransform();
        /// <summary>
        /// The world-to-screen mapping the tools read through IToolHost; it is rebuilt by
        /// UpdateTransform.
        /// </summary>
        private readonly GdiTransform2d _transform = new GdiTransform2d();
        private readonly Dictionary<string, EntityTool> _tools = new Dictionary<string, EntityTool>();
        private readonly EntityGraphics _graphics = new EntityGraphics(new DrawerOptions(), true);
        private Path _selectionPath;
        private Document _document;
        private Pattern _pattern = new Pattern();
        /// <summary>
        /// A unit square until SetBackgroundImage gives the table area.
        /// </summary>
        private MinMax _bounds = new MinMax(Point2d.Zero, new Point2d(1, 1));
        private EntityTool _tool;
        private Cursor _cursor = System.Windows.Forms.Cursors.Default;
        private Poly2d _selectionArea;

        public EditorView()
        {
            _content.RenderTransform = _view;
            _entities.RenderTransform = _world;
            // The photo comes flipped for a y-up world, so it lies in the world as the entities do.
            _photo.RenderTransform = _world;
            _photo.Children.Add(_image);
            // The photo is added before the entities so the entities draw over it.
            _content.Children.Add(_photo);
            _content.Children.Add(_entities);
            _root.Children.Add(_content);
            Content = _root;

            // Every tool shares the one pattern; they are keyed by their own Name, so two tools
            // with one name would leave only the last.
            foreach (EntityTool tool in new EntityTool[] { new EntityTool(this), new PanTool(this), new AddRemoveTool(this), new AlignTool(this), new ExtendTrimTool(this) })
            {
                tool.Pattern = _pattern;
                _tools[tool.Name] = tool;
            }
            // Throws if no tool is named Select.Name.
            _tool = _tools[Select.Name];

            Loaded += (s, e) => FollowParentSize();
            SetWorld();
        }

        #region Document and pattern

        public Document Document
        {
            get { return _document; }
            set
            {
                // Unsubscribing from the old document first keeps it from redrawing this view;
                // setting the same document twice does not add a second handler.
                if (_document != null)
                    _document.TaskChanged -= Document_TaskChanged;
                _document = value;
                if (_document != null)
                    _document.TaskChanged += Document_TaskChanged;
            }
        }

        private void Document_TaskChanged(object sender, TaskChangedEventArgs e)
        {
            Invalidate();
        }

        /// <summary>The pattern whose entities are drawn and edited over the photo.</summary>
        public Pattern NewPattern
        {
            get { return _pattern; }
        }

        /// <summary>Removes every entity of the pattern being drawn.</summary>
        public void Clear()
        {
            // Goes straight to the collection, not through a task, so nothing is recorded for
            // undo.
            _pattern.Entities.Clear();
            Invalidate();
        }

        public void Undo()
        {
            // The view is redrawn even when there was nothing to undo.
            if (_document != null && _document.CanUndo)
                _document.Undo();
            Invalidate();
        }

        public void Redo()
        {
            if (_document != null && _document.CanRedo)
                _document.Redo();
            Invalidate();
        }

        private bool CanEdit
        {
            // Editing needs both a document and rights that allow the edit operation for the
            // project's opening key; copying is held to the same rule.
            get { return _document != null && PskRights.Current.IsKeyAllowed(PskRights.EditOperation, _document.Project.OpeningKey); }
        }

        public void CopySelectedEntities()
        {
            if (!CanEdit || !_pattern.Entities.Selected.Any())
                return;
            _document.CopyEntitiesToClipboard(_pattern.Entities.Selected.ToList());
        }

        public void CutSelectedEntities()
        {
            if (!CanEdit || !_pattern.Entities.Selected.Any())
                return;
            // Both calls check CanEdit again, so a cut either copies and deletes or does nothing.
            CopySelectedEntities();
            DeleteSelectedEntities();
        }

        public void PasteEntities()
        {
            if (!CanEdit)
                return;
            List<Entity> pasted = new List<Entity>();
            if (!_document.GetClipboardEntities(pasted) || pasted.Count == 0)
                return;
            EntityCollection entities = _pattern.Entities;
            // Redo clears the selection and selects the pasted entities, so after pasting only
            // they are selected; undo removes them again.
            AnonymousTask task = new AnonymousTask("Paste Entities",
                delegate { foreach (Entity e in pasted) entities.Remove(e); },
                delegate { entities.ClearSelection(); foreach (Entity e in pasted) { e.IsSelected = true; entities.Add(e); } });
            task.Redo();
            _document.AddTask(task);
            Invalidate();
        }

        public void DeleteSelectedEntities()
        {
            if (!CanEdit)
                return;
            EntityCollection entities = _pattern.Entities;
            List<Entity> selected = entities.Selected.ToList();
            if (selected.Count == 0)
                return;
            // Each entity's index is taken before removal, so undo can put it back where it was.
            Dictionary<Entity, int> places = selected.ToDictionary(e => e, e => entities.IndexOf(e));
            // Undo inserts in rising index order so earlier gaps are refilled first: deleting B
            // (1) and D (3) from [A,B,C,D] leaves [A,C]; B goes to 1 giving [A,B,C], then D to 3.
            // Math.Min keeps an index past the end from throwing.
            AnonymousTask task = new AnonymousTask("Delete Entities",
                delegate { foreach (var p in places.OrderBy(p => p.Value)) entities.Insert(Math.Min(p.Value, entities.Count), p.Key); },
                delegate { foreach (Entity e in selected) entities.Remove(e); });
            task.Redo();
            _document.AddTask(task);
            Invalidate();
        }

        #endregion

        #region Background image

        public Image MainImage
        {
            get { return _image; }
        }

        public bool HasImage
        {
            get { return _image.Source != null; }
        }

        /// <summary>Shows the photo over the given table area (inches); the world is fitted to it.</summary>
        public void SetBackgroundImage(BitmapSource image, MinMax size)
        {
            _bounds = size;
            _image.Source = image;
            // The image is sized and placed in 1/96-inch content units; _world then flips it with
            // the entities.
            _image.Width = size.Width * EntityGraphics.DPI;
            _image.Height = size.Height * EntityGraphics.DPI;
            Canvas.SetLeft(_image, size.Min.X * EntityGraphics.DPI);
            Canvas.SetTop(_image, size.Min.Y * EntityGraphics.DPI);
            SetWorld();
            Invalidate();
        }

        public void ClearImage()
        {
            _image.Source = null;
            Invalidate();
        }

        /// <summary>World (inches, y up) to content (1/96 inch, y down from the top of the area).</summary>
        private void SetWorld()
        {
            // Maps (x, y) to (x - minX·96, maxY·96 - y). With bounds (2,1)-(10,7), the inch point
            // (2,7) arrives as (192,672) and lands at (0,0), and (10,1) arrives as (960,96) and
            // lands at (768,576).
            _world.Matrix = new Matrix(1, 0, 0, -1, -_bounds.Min.X * EntityGraphics.DPI, _bounds.Max.Y * EntityGraphics.DPI);
            UpdateTransform();
        }

        #endregion

        #region View

        /// <summary>Fits the photo (or, without one, the entities) to the view, centred.</summary>
        public void ZoomAll()
        {
            double width = ActualWidth, height = ActualHeight;
            if (width <= 0 || height <= 0)
                return;
            // Without a photo the entities' extent is fitted; with a photo, or no entities, the
            // table area is.
            MinMax area = HasImage || _pattern.Entities.Count == 0 ? _bounds : _pattern.Entities.MinMax;
            // The floor of 1e-6 stops a zero division when the area is a point or a flat line.
            double areaWidth = Math.Max(area.Width, 1e-6) * EntityGraphics.DPI;
            double areaHeight = Math.Max(area.Height, 1e-6) * EntityGraphics.DPI;
            // The area's top-left in content units, measured from the top-left of _bounds, since y
            // runs down there.
            double left = (area.Min.X - _bounds.Min.X) * EntityGraphics.DPI;
            double top = (_bounds.Max.Y - area.Max.Y) * EntityGraphics.DPI;

            double zoom, x = 0, y = 0;
            // The side that fills the view decides the zoom and the other is centred: 10x5 inches
            // in an 800x600 view gives 960x480, ratio 2 > 1.33, so zoom is 800/960 ≈ 0.833 and y =
            // (600 - 400)/2 = 100.
            if (areaWidth / areaHeight > width / height)
            {
                zoom = width / areaWidth;
                y = (height - zoom * areaHeight) / 2;
            }
            else
            {
                zoom = height / areaHeight;
                x = (width - zoom * areaWidth) / 2;
            }
            // Offsets place the area's top-left at (x, y) on screen.
            _view.Matrix = new Matrix(zoom, 0, 0, zoom, x - left * zoom, y - top * zoom);
            UpdateTransform();
        }

        public void ZoomTo(MinMax mm)
        {
            double width = ActualWidth, height = ActualHeight;
            // A degenerate target or an unmeasured control leaves the view as it is.
            if (width <= 0 || height <= 0 || mm.Width <= 0 || mm.Height <= 0)
                return;
            double zoom = Math.Min(width / (mm.Width * EntityGraphics.DPI), height / (mm.Height * EntityGraphics.DPI));
            // The centre goes through _world to content units, then is put at the middle of the
            // control.
            Point center = _world.Transform(new Point(mm.Center.X * EntityGraphics.DPI, mm.Center.Y * EntityGraphics.DPI));
            _view.Matrix = new Matrix(zoom, 0, 0, zoom, width / 2 - center.X * zoom, height / 2 - center.Y * zoom);
            UpdateTransform();
        }

        public void Pan(System.Drawing.Point v)
        {
            EntityGraphics.Pan(_view, new Vector(v.X, v.Y));
            UpdateTransform();
        }

        public void DoMouseWheel(MouseWheelEventArgs e)
        {
            // A Delta of zero or below zooms out by 1/1.5 ≈ 0.667.
            double scale = e.Delta > 0 ? ZoomFactor : 1.0 / ZoomFactor;
            EntityGraphics.Zoom(_view, e.GetPosition(this), scale);
            UpdateTransform();
        }

        /// <summary>The tools' transform, world to screen: the world mapping followed by the view.</summary>
        private void UpdateTransform()
        {
            Matrix m = _view.Matrix;
            _transform.LoadI();
            // Only the view's scale (M11, M22) and offsets are taken, so this matches _view while
            // that matrix has no rotation or skew, as the ones ZoomAll and ZoomTo build do.
            _transform.Translate(-_bounds.Min.X, -_bounds.Max.Y);
            _transform.Scale(EntityGraphics.DPI, -EntityGraphics.DPI);
            _transform.Scale(m.M11, m.M22);
            _transform.Translate(m.OffsetX, m.OffsetY);
            // Tells the entity graphics the current scale.
            _graphics.ZoomFactor = m.M11;
            Invalidate();
        }

        private void FollowParentSize()
        {
            FrameworkElement parent = Parent as FrameworkElement;
            if (parent == null)
                return;
            Width = parent.ActualWidth;
            Height = parent.ActualHeight;
            // The control then follows each later resize of the parent.
            parent.SizeChanged += (s, e) =>
            {
                Width = e.NewSize.Width;
                Height = e.NewSize.Height;
            };
        }

        #endregion

        #region Tools

        public IEnumerable<string> ToolNames
        {
            get { return _tools.Keys; }
        }

        public string CurrentToolName
        {
            get { return _tool.Name; }
        }

        public EntityTool CurrentTool
        {
            get { return _tool; }
        }

        public bool SetTool(string name)
        {
            EntityTool tool;
            if (!_tools.TryGetValue(name, out tool))
                return false;
            // Changing tool drops any mouse capture and rubber band from the old tool; picking the
            // current tool again resets nothing.
            if (_tool != tool)
            {
                Capture = false;
                SelectionArea = null;
                _tool = tool;
            }
            return true;
        }

        /// <summary>With pan mode on, the view is panned by dragging; off puts the selection tool back.</summary>
        public void EnablePanMode(bool enable)
        {
            // Pan is qualified because inside this class the name means the Pan method. Turning
            // pan mode off while another tool is current keeps that tool.
            if (enable)
                SetTool(Quaneren.UI.Wpf.Pan.Name);
            else if (_tool.Name == Quaneren.UI.Wpf.Pan.Name)
                SetTool(Select.Name);
        }

        private static System.Drawing.Point ToGdi(MouseEventArgs e, IInputElement element)
        {
            Point p = e.GetPosition(element);
            // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            return new System.Drawing.Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
        }

        private static MouseButtons ToButton(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return MouseButtons.Left;
                case MouseButton.Right:
                    return MouseButtons.Right;
                case MouseButton.Middle:
                    return MouseButtons.Middle;
                default:
                    // The extra X buttons reach the tools as no button.
                    return MouseButtons.None;
            }
        }

        private static MouseButtons PressedButtons(MouseEventArgs e)
        {
            MouseButtons buttons = MouseButtons.None;
            if (e.LeftButton == MouseButtonState.Pressed)
                buttons |= MouseButtons.Left;
            if (e.RightButton == MouseButtonState.Pressed)
                buttons |= MouseButtons.Right;
            if (e.MiddleButton == MouseButtonState.Pressed)
                buttons |= MouseButtons.Middle;
            return buttons;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // The second press of a double click goes only to MouseDoubleClickCore, not also as a
            // mouse down; a third press counts as a plain down.
            if (e.ClickCount == 2)
                _tool.MouseDoubleClickCore(ToButton(e.ChangedButton), ToGdi(e, this));
            else
                _tool.MouseDownCore(ToButton(e.ChangedButton), ToGdi(e, this));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A move carries every button held, not only the one that changed.
            _tool.MouseMoveCore(PressedButtons(e), ToGdi(e, this));
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            _tool.MouseUpCore(ToButton(e.ChangedButton), ToGdi(e, this));
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            DoMouseWheel(e);
        }

        #endregion

        #region IToolHost

        public GdiTransform2d Transform
        {
            get { return _transform; }
        }

        public bool Capture
        {
            get { return IsMouseCaptured; }
            set
            {
                if (value)
                    CaptureMouse();
                else if (IsMouseCaptured)
                    ReleaseMouseCapture();
            }
        }

        /// <summary>The tools' cursor; the nearest WPF cursor is shown.</summary>
        public new Cursor Cursor
        {
            get { return _cursor; }
            set
            {
                _cursor = value;
                // The Windows Forms cursor is kept for the tools, and the WPF one is set on the
                // base control.
                base.Cursor = EntityGraphics.GetCursor(value);
            }
        }

        public System.Drawing.Rectangle ClientRectangle
        {
            // The size is truncated to whole pixels.
            get { return new System.Drawing.Rectangle(0, 0, (int)ActualWidth, (int)ActualHeight); }
        }

        /// <summary>The rubber band of a drag selection (world units); null when none is shown.</summary>
        public Poly2d SelectionArea
        {
            get { return _selectionArea; }
            set
            {
                _selectionArea = value;
                // The old band is removed before a new one is built, so at most one is shown.
                if (_selectionPath != null)
                    _root.Children.Remove(_selectionPath);
                _selectionPath = null;
                // The band is placed on _root in screen points from _transform, outside the zoomed
                // content, so it keeps its place until set again after a pan or zoom; a single
                // point draws nothing.
                if (value != null && value.Count > 1)
                {
                    _selectionPath = new Path
                    {
                        Data = new PathGeometry(new[] { new PathFigure(ToScreen(value.First()), new[] { new PolyLineSegment(value.Skip(1).Select(ToScreen), true) }, true) }),
                        Stroke = Brushes.Blue,
                        StrokeDashArray = new DoubleCollection { 4, 2 },
                        IsHitTestVisible = false
                    };
                    _root.Children.Add(_selectionPath);
                }
            }
        }

        private Point ToScreen(Point2d pt)
        {
            System.Drawing.PointF p = _transform.GdiTransform(pt);
            return new Point(p.X, p.Y);
        }

        public string PointPrompt { get; set; }

        /// <summary>Entities dropped on the editor are added to the pattern being drawn.</summary>
        public void DropData(object data)
        {
            IEnumerable<Entity> entities = data as IEnumerable<Entity>;
            if (entities == null || _document == null)
                return;
            // The drop is copied once so undo and redo handle the same entities.
            List<Entity> dropped = entities.ToList();
            EntityCollection target = _pattern.Entities;
            AnonymousTask task = new AnonymousTask("Drop Entities",
                delegate { foreach (Entity e in dropped) target.Remove(e); },
                delegate { target.AddRange(dropped); });
            task.Redo();
            _document.AddTask(task);
            Invalidate();
        }

        /// <summary>Draws the pattern's entities again.</summary>
        public void Invalidate()
        {
            // All visuals are dropped and built again from the whole pattern on each call.
            _entities.Children.Clear();
            List<UIElement[]> visuals = new List<UIElement[]>();
            _graphics.BuildEntities(visuals, _pattern.Entities);
            foreach (UIElement[] visual in visuals)
                foreach (UIElement element in visual)
                    _entities.Children.Add(element);
        }

        #endregion
    }
}
