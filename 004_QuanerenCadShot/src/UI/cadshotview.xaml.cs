/*
 * Shows a calibrated, deskewed scan of a table in an embedded editor view and lets the user sample
 * colors, find part outlines and holes by clicking, and reshape the first outline with ink
 * strokes. SetImage passes the raw pixels and calibration to a shared Digitizer, which the edge
 * and hole searches, the deskewing and the color sampling all use. Each outline found becomes an
 * Edge in an observable list, and any change to that list redraws the edge canvas; the Project
 * getter turns that list into patterns in table coordinates. Tool changes go through SetState,
 * which leaves the old state before entering the new one. Zooming and panning keep the edge canvas
 * and overlay transforms in step and drop the cached ink transform.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using Quaneren.CadShot.Core;
using Quaneren.Core;
using Quaneren.Mathematics;
using Quaneren.CadShot.Properties;
using Quaneren.UI.Wpf.Extensions;
using Quaneren.UI;
using Quaneren.UI.Wpf;
using System.Collections;
using System.Windows.Input;
using System.Windows.Shapes;


namespace Quaneren.CadShot.UI
{
    /// <summary>
    /// CADShot view contains an EditorView to display the scanned image
    /// and provides CADShot functionality.
    /// </summary>
    /// 
    public partial class CadShotView : UserControl
    {
        #region Constructors

        /// <summary>
        /// InitializeComponent must run first because every later line uses named elements from the
        /// markup. _state starts as Pan, the first State member, so pan mode is enabled here to
        /// match. UseLastColors starts true, so searches reuse the saved colors until the user
        /// first enters SampleColor.
        /// </summary>
        public CadShotView()
        {
            InitializeComponent();
            UseLastColors = true;
            editorView.Document = DocumentFactory.Create();

            editorView.EnablePanMode(true);
            inkCanvas.StrokeCollected += StrokeCollected;
            // Ink strokes are drawn with a 32 by 32 elliptical yellow tip; StrokeCollected turns
            // each finished stroke into a polygon and then clears it.
            inkCanvas.DefaultDrawingAttributes = new System.Windows.Ink.DrawingAttributes()
            {
                Width = 32,
                Height = 32,
                StylusTip = System.Windows.Ink.StylusTip.Ellipse,
                Color = System.Windows.Media.Colors.Yellow,
            };

            // Any add, replace, remove or clear on _edges rebuilds the edge canvas through this
            // handler.
            _edges.CollectionChanged += _edges_CollectionChanged;
            // Zooming waits for Loaded because ActualWidth and ActualHeight are still zero before
            // the first layout pass.
            Loaded += (s, e) => { ZoomAll(); };
            // Moving the pointer onto either search rectangle stops any middle-button pan and
            // switches the editor to its Select tool.
            searchTable.MouseEnter += (s, e) => { isButtonPanning = false; editorView.SetTool(Select.Name); };
            searchPattern.MouseEnter += (s, e) => { isButtonPanning = false; editorView.SetTool(Select.Name); };

        }

        #endregion

        #region Public Properties

        /// <summary>
        /// A new Project is built on every read from TablePolygons (Y flipped into table
        /// coordinates) plus the entities of the editor's NewPattern. Nothing is cached, so each
        /// read reflects the current edges.
        /// </summary>
        public Project Project
        {
            get
            {
                Project project = new Project();
                foreach (var pattern in Builders.BuildPatterns(TablePolygons, editorView.NewPattern.Entities))
                {
                    project.Patterns.Add(pattern);
                }
                return project;
            }
        }

        public bool HasImage
        {
            get { return editorView.HasImage; }
        }

        public CadShotImage CalibratedImage { get; private set; }

        #endregion

        #region g Interface

        public const double ZoomFactor = 1.5;

        /// <summary>
        /// Clear runs first, so a failed load leaves the view empty rather than half-loaded. The
        /// deskewed image becomes the background, sized to the table's width and height. The
        /// original image's pixels go to the digitizer.
        /// </summary>
        public void SetImage(CadShotImage source)
        {
            Clear();

            CalibratedImage = source;
            BitmapSource image = source.OriginalImage;

            var size = new MinMax(new Point2d(0, 0), new Point2d(source.TableWidth, source.TableHeight));

            // Both bitmaps are frozen, which makes them read-only and usable from other threads as
            // WPF requires.
            source.DeskewedImage.Freeze();
            // The deskewed image is flipped vertically before it is shown as the background.
            var deskewedSource = new TransformedBitmap(source.DeskewedImage, new ScaleTransform(1, -1));
            deskewedSource.Freeze();
            editorView.SetBackgroundImage(deskewedSource, size);

            if (image != null)
            {
                try
                {
                    // If the digitizer rejects the pixel data with an ArgumentException, the user
                    // sees the message, everything is cleared again and the calibration step is
                    // skipped.
                    byte[] imgData = Utilities.GetImageData(image);
                    _digitizer.SetImage(imgData, image.PixelWidth, image.PixelHeight, image.Format.BitsPerPixel);
                }
                catch (ArgumentException ex)
                {
                    MessageBox.Show(ex.Message, "Image Acquisition Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    Clear();
                    return;
                }
                // Assigning through the setter also pushes the raw calibration data into the
                // digitizer.
                CalibrationData = source.CalibrationData;

                // A table boundary with zero or negative width or height is widened to the largest
                // bounds the calibration allows.
                if (CalibrationData.TableBoundary.Width <= 0 || CalibrationData.TableBoundary.Height <= 0)
                {
                    CalibrationData.MaximizeTableBounds();
                }
                // Assigning the same object again makes the setter send the possibly maximized
                // data to the digitizer a second time.
                CalibrationData = source.CalibrationData;
            }

            // ZoomAll and the switch to Pan run even when the source has no original image, so the
            // background can still be viewed.
            ZoomAll();
            SetState(State.Pan);
        }

        /// <summary>
        /// Height in bitmap pixels when an image is loaded, otherwise the wrap container's height.
        /// ZoomAll uses it only for the aspect ratio.
        /// </summary>
        private double PixelHeight
        {
            get
            {
                if (editorView.HasImage)
                {
                    BitmapSource b = editorView.MainImage.Source as BitmapSource;
                    return b.PixelHeight;
                }
                return wrap.ActualHeight;
            }
        }

        private double PixelWidth
        {
            get
            {
                if (editorView.HasImage)
                {
                    BitmapSource b = editorView.MainImage.Source as BitmapSource;
                    return b.PixelWidth;
                }
                return wrap.ActualWidth;
            }
        }

        /// <summary>
        /// Resets the cursor, editor contents, background image, calibration and edges, and also
        /// empties the undo history. Replacing CalibrationData through its setter resets the
        /// digitizer's calibration as well.
        /// </summary>
        public void Clear()
        {
            overlay.Cursor = System.Windows.Input.Cursors.Arrow;
            editorView.Clear();
            editorView.ClearImage();
            CalibratedImage = null;

            CalibrationData = new CalibrationData();
            ClearPolygons();
            editorView.Document.TaskManager.Clear();
            System.GC.Collect();
        }

        /// <summary>
        /// One digitizer holds the current image and calibration. Searching, deskewing, skewing and
        /// color sampling all read from it.
        /// </summary>
        private readonly Digitizer _digitizer = new Digitizer();

        private CalibrationData _data = new CalibrationData();
        /// <summary>
        /// The setter updates the digitizer before storing the value, so the two never disagree
        /// after an assignment.
        /// </summary>
        public CalibrationData CalibrationData
        {
            get { return _data; }

            private set
            {
                _digitizer.SetCalibration(value.GetRawData());
                _data = value;
            }
        }

        /// <summary>
        /// The first edge is treated as the perimeter by Perimeter and ToggleHideFill. Any further
        /// edges are holes or extra outlines.
        /// </summary>
        private ObservableCollection<Edge> _edges = new ObservableCollection<Edge>();

        /// <summary>
        /// Replaces every edge with the outline of the calibration grid.
        /// </summary>
        public void AddTableBoundsAsPoly()
        {
            ClearPolygons();
            AddPoly(GetCalibrationPoly());
        }

        /// <summary>
        /// Point lists in image coordinates, one per edge, in list order.
        /// </summary>
        private IEnumerable<IEnumerable<Point2d>> Polygons
        {
            get { return _edges.Select(p => p.Points).Select(list => list.AsEnumerable()); }
        }

        /// <summary>
        /// Flips each point into table coordinates as y' = TableHeight - y; with TableHeight 60, a
        /// point at y 10 becomes y 50. Evaluation is lazy, so it uses the calibration current at
        /// enumeration time.
        /// </summary>
        public IEnumerable<IEnumerable<Point2d>> TablePolygons
        {
            get
            {
                return Polygons.Select(list => list.Select(p => new Point2d(p.X, CalibrationData.TableHeight - p.Y)));
            }
        }

        public bool HasEdges
        {
            get
            {
                return _edges.Count > 0 ? true : false;
            }
        }

        /// <summary>
        /// The getter yields copies of the first edge's points, or nothing when there are no edges.
        /// </summary>
        public IEnumerable<Point2d> Perimeter
        {
            get
            {
                if (_edges.Count > 0)
                {
                    foreach (var p in _edges.First().Points)
                    {
                        yield return new Point2d(p.X, p.Y);
                    }
                }
            }
            // An empty value clears all edges, not just the first. A non-empty value replaces the
            // first edge, or adds it when the list is empty. If BuildEdge returns null, nothing
            // else changes. The fill is shown only while in Repair.
            set
            {
                // clear edges if no points have been sent
                if (value.Count() == 0)
                {
                    ClearPolygons();
                }

                Edge newEdge = Builders.BuildEdge(value, Settings.Default.EdgeThinningTolerance);
                if (newEdge != null)
                {
                    // if the collection isnt empty, replace the first edge
                    if (_edges.Count > 0)
                    {
                        // Replacing index 0 raises a Replace change, which redraws the whole edge
                        // canvas.
                        _edges[0] = newEdge;
                    }
                    else
                    {
                        _edges.Add(newEdge);
                    }

                    ToggleHideFill(_state == State.Repair);
                }
            }

        }

        /// <summary>
        /// Picks the circle centers along the edge of the calibration grid from the indexes
        /// EdgeIndexes gives for the maximum circle counts, then deskews them about the calibrated
        /// image's table center. CalibratedImage must be set. The result is lazy, so the coordinate
        /// arrays are fetched again for each index when it is enumerated.
        /// </summary>
        public IEnumerable<Point2d> GetCalibrationPoly()
        {
            var poly =
                Utilities.EdgeIndexes(CalibrationData.MaximumHorizontalCircles, CalibrationData.MaximumVerticalCircles)
                    .Select(
                        index =>
                        new Point2d(CalibrationData.GetCircleCenterHorizontalCoordinates()[index],
                                    CalibrationData.GetCircleCenterVerticalCoordinates()[index]));
            return Transforms.Deskew(poly, _digitizer, CalibratedImage.TableCenter);
        }

        /// <summary>
        /// Scale of the edge canvas and overlay relative to the image. ZoomAll sets it, and each
        /// wheel step multiplies it by 1.5 or divides it by 1.5.
        /// </summary>
        public double CurrentZoomFactor
        {
            get { return _currentZoomFactor; }
        }

        private double _currentZoomFactor = 1.0;

        /// <summary>
        /// Fits the image into the wrap area while keeping its aspect ratio, and centers it on the
        /// other axis. Example: a 2000 by 1000 image (ratio 2) in an 800 by 600 area (ratio 1.33)
        /// is limited by width; with MainImage 2000 wide, zoom is 0.4, the scaled height is 400,
        /// and y = (600 - 400) / 2 = 100.
        /// </summary>
        public void ZoomAll()
        {
            if (HasImage)
            {
                double zoom = 0;
                //Zoom Image to entire EditorView
                double x = 0, y = 0;

                double imgRatio = this.PixelWidth / this.PixelHeight;
                double evRatio = wrap.ActualWidth / wrap.ActualHeight;


                if (imgRatio > evRatio)
                {
                    // limited by width
                    zoom = wrap.ActualWidth / editorView.MainImage.ActualWidth;
                    y = (wrap.ActualHeight - zoom * editorView.MainImage.ActualHeight) / 2;
                }
                else
                {
                    // limited by height
                    zoom = wrap.ActualHeight / editorView.MainImage.ActualHeight;
                    x = (wrap.ActualWidth - zoom * editorView.MainImage.ActualWidth) / 2;
                }
                // The edge canvas and the overlay each get their own transform instance with the
                // same values; later pans and zooms are applied to each one.
                MatrixTransform transform = new MatrixTransform(zoom, 0, 0, zoom, x, y);
                edgeCanvas.RenderTransform = transform;
                MatrixTransform transform2 = new MatrixTransform(zoom, 0, 0, zoom, x, y);
                overlay.RenderTransform = transform2;
                _currentZoomFactor = zoom;

            }
            // The search rectangles, the ink transform, the rectangle positions and the editor are
            // refreshed even when there is no image.
            UpdateSearchScale();
            UpdateRepairScale();
            InitializeSearchPositions();
            editorView.ZoomAll();
        }


        /// <summary>
        /// Pointer position in this control's coordinates at the last pan step; each move pans by
        /// the difference from it.
        /// </summary>
        public System.Windows.Point LastMousePoint
        {
            get { return _lastMousePoint; }
        }

        private System.Windows.Point _lastMousePoint;

        #endregion

        #region CAD Toolbar

        public bool IsEditing
        {
            get { return _state == State.Edit; }
        }

        /// <summary>
        /// Attempts to set the current tool if the tool is owned by this view.
        /// Returns false if the operation fails.
        /// </summary>
        /// <param name="tool"></param>
        /// <returns></returns>
        /// 
        public bool SetTool(string tool)
        {
            // FromEdit returns null for names that do not start with Edit, and the rest of the
            // name otherwise. That rest must name a tool the editor knows.
            string editTool = FromEdit(tool);
            if (!string.IsNullOrEmpty(editTool) && editorView.ToolNames.Contains(editTool))
            {
                if (SetState(State.Edit))
                {
                    editorView.SetTool(editTool);
                    OnCurrentToolChanged(EventArgs.Empty);
                    return true;
                }
                else
                {
                    return false;

                }
            }
            // Names without the Edit prefix must be State names; any other text returns false.
            // The bare name Edit also ends up here, because FromEdit returns an empty string for
            // it, and it parses to State.Edit.
            if (!Enum.IsDefined(typeof(State), tool))
            {
                return false;
            }
            // Enum.IsDefined has already matched the exact, case-sensitive name, so this parse
            // cannot fail.
            State value = (State)Enum.Parse(typeof(State), tool);
            if (SetState(value))
            {
                OnCurrentToolChanged(EventArgs.Empty);
                return true;
            }
            else
            {
                return false;

            }
        }

        /// <summary>
        /// Mirrors SetTool's naming: in Edit state it gives Edit plus the editor's tool name,
        /// otherwise the state's own name.
        /// </summary>
        public string CurrentTool
        {
            get { return IsEditing ? ToEdit(editorView.CurrentToolName) : Enum.GetName(typeof(State), _state); }
        }

        /// <summary>
        /// Lists every state name first, then each editor tool with the Edit prefix, so every name
        /// returned is one SetTool accepts.
        /// </summary>
        public IEnumerable<string> Tools
        {
            get
            {
                foreach (var value in Enum.GetNames(typeof(State)))
                    yield return value;
                foreach (var value in editorView.ToolNames)
                    yield return ToEdit(value);
            }
        }

        #endregion

        public WpfUISet UISet { get; set; }

        public EditorView EditorView
        {
            get { return editorView; }
        }

        /// <summary>
        /// Shows a wait cursor, sets the search colors, then runs the search in a modal
        /// OperationWindow whose worker delegate finds outlines in the skewed image and deskews
        /// them, reporting through the worker. ShowDialog blocks until the work ends, and the
        /// method returns null when the window's result is not a Poly2d array.
        /// </summary>
        public Poly2d[] FindEdges(Point2d searchStart)
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            InitializeFind();
            OperationWindow win = new OperationWindow();
            win.Owner = Window.GetWindow(this);
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ShowDialog(
                new DoWorkEventHandler(
                    delegate(object sender, DoWorkEventArgs args)
                    {
                        BackgroundWorker worker = sender as BackgroundWorker;
                        Poly2d[] skewedPolys = Operations.FindEdges(_digitizer, searchStart);

                        Poly2d[] polys = Operations.DeskewAsync(skewedPolys, _digitizer, worker);
                        if (polys == null)
                        {
                            args.Result = null;
                        }
                        else
                        {
                            args.Result = polys;
                        }
                    }), "Finding edges...", false);
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            return win.Result as Poly2d[];
        }

        /// <summary>
        /// Works like FindEdges but searches for holes, and closes each hole that is still open.
        /// Example: a polygon from (1,1) ending at (1.01,1) is 0.01 apart, more than 0.001, so
        /// (1,1) is appended.
        /// </summary>
        public Poly2d[] FindHole(Point2d searchStart)
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            InitializeFind();
            OperationWindow win = new OperationWindow();
            win.Owner = Window.GetWindow(this);
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            win.ShowDialog(
                new DoWorkEventHandler(
                    delegate(object sender, DoWorkEventArgs args)
                    {
                        BackgroundWorker worker = sender as BackgroundWorker;
                        Poly2d[] skewedPolys = Operations.FindHoles(_digitizer, searchStart);

                        Poly2d[] polys = Operations.DeskewAsync(skewedPolys, _digitizer, worker);
                        if (polys == null)
                        {
                            args.Result = null;
                        }
                        else
                        {
                            foreach (Poly2d poly in polys)
                            {
                                if (poly.Start.DistanceTo(poly.End) > .001)
                                {
                                    poly.Add(poly.Start);
                                }
                            }
                            args.Result = polys;
                        }
                    }), "Finding edges...", false);
            this.Cursor = System.Windows.Input.Cursors.Arrow;
            return win.Result as Poly2d[];
        }

        /// <summary>
        /// BuildEdge may return null, for example after thinning; such outlines are dropped
        /// silently.
        /// </summary>
        private void AddPoly(IEnumerable<Point2d> poly)
        {
            Edge edge = Builders.BuildEdge(poly, Settings.Default.EdgeThinningTolerance);
            if (edge != null)
            {
                _edges.Add(edge);
            }
        }

        /// <summary>
        /// Clearing _edges also triggers the redraw handler; the canvas is cleared directly as
        /// well.
        /// </summary>
        private void ClearPolygons()
        {
            edgeCanvas.Children.Clear();
            _edges.Clear();
        }

        /// <summary>
        /// Puts the table rectangle at one eighth of the image's width and height and the pattern
        /// rectangle at its center. For an 800 by 600 image that is (100, 75) and (400, 300).
        /// </summary>
        private void InitializeSearchPositions()
        {
            if (CalibrationData == null) { return; }
            Canvas.SetLeft(searchTable, editorView.MainImage.ActualWidth / 8);
            Canvas.SetTop(searchTable, editorView.MainImage.ActualHeight / 8);
            Canvas.SetLeft(searchPattern, editorView.MainImage.ActualWidth / 2);
            Canvas.SetTop(searchPattern, editorView.MainImage.ActualHeight / 2);
        }

        /// <summary>
        /// When UseLastColors is false, colors are sampled inside the two rectangles and saved to
        /// settings for later runs; otherwise the saved colors are reused. The timeout is set on
        /// the digitizer before each search.
        /// </summary>
        private void InitializeFind()
        {
            _digitizer.SetTimeout(5);
            if (!UseLastColors)
            {
                // Divides rectangle coordinates by 96, as InkToInches does, flips Y and shifts by
                // the table height so the points are in table coordinates before they are skewed
                // back into the digitizer's image.
                Transform2d tm = new Transform2d();
                tm.Scale(1.0 / 96, 1.0 / 96);
                tm.Scale(1, -1);
                tm.Translate(0, CalibrationData.TableHeight);

                IEnumerable<Point2d> poly = searchTable.GetSearchRect(editorView.MainImage).ToPoly();
                poly = poly.Select(p => tm.Transform(p));
                poly = Transforms.Skew(poly, _digitizer, CalibrationData.TableCenter);
                // Only the bounding box of the skewed rectangle is sampled, so rotating the
                // corners can enlarge the sampled area.
                _digitizer.SampleTableColor(new MinMax(poly));
                poly = searchPattern.GetSearchRect(editorView.MainImage).ToPoly();
                poly = poly.Select(p => tm.Transform(p));
                poly = Transforms.Skew(poly, _digitizer, CalibrationData.TableCenter);
                _digitizer.SamplePatternColor(new MinMax(poly));
                Settings.Default.LastTableColor = _digitizer.TableColor.ToColor();
                Settings.Default.LastPatternColor = _digitizer.PatternColor.ToColor();
                Settings.Default.Save();
            }
            else
            {
                _digitizer.TableColor = Settings.Default.LastTableColor.ToCallabexColor();
                _digitizer.PatternColor = Settings.Default.LastPatternColor.ToCallabexColor();
            }
        }

        /// <summary>
        /// Counter-scales the rectangles by the inverse of the zoom so they keep their on-screen
        /// size inside the scaled overlay; at zoom 0.4 the scale is 2.5.
        /// </summary>
        private void UpdateSearchScale()
        {
            UpdateSearchScale(1.0 / _currentZoomFactor);
        }

        private void UpdateSearchScale(double scale)
        {
            System.Windows.Point rpos = searchTable.GetSearchCenter(searchTable);

            // Both rectangles share one transform that is centered on the table rectangle's search
            // center, so the pattern rectangle also scales about that point.
            var st = new ScaleTransform(scale, scale, rpos.X, rpos.Y);
            searchTable.RenderTransform = st;

            searchPattern.RenderTransform = st;
            // VisualSource is cleared only when the scale is exactly 1 and is set to the main
            // image at any other scale.
            if (scale == 1)
            {
                searchTable.VisualSource = null;
                searchPattern.VisualSource = null;
            }
            else
            {
                searchTable.VisualSource = editorView.MainImage;
                searchPattern.VisualSource = editorView.MainImage;
            }
        }

        /// <summary>
        /// Dropping the cached ink transform makes the next InkToInches call rebuild it from the
        /// current zoom and position.
        /// </summary>
        private void UpdateRepairScale()
        {
            InvalidateInkTransform();
        }

        /// <summary>
        /// Ordinal and case-sensitive: EditLine gives Line, Edit alone gives an empty string, and
        /// anything else gives null.
        /// </summary>
        private static string FromEdit(string name)
        {
            if (name.StartsWith("Edit", StringComparison.Ordinal))
            {
                return name.Substring("Edit".Length);
            }
            return null;
        }
        

        /// <summary>
        /// Every change rebuilds the whole canvas from the list in order, so the drawing order
        /// always matches _edges.
        /// </summary>
        void _edges_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            edgeCanvas.Children.Clear();
            foreach (Edge edgeCollection in _edges)
            {
                edgeCanvas.Children.Add(edgeCollection.Shape);
                this.UpdateLayout();
            }
        }


        #region Event Handlers

        /// <summary>
        /// The editor view changed the current tool
        /// in response to a user command.
        /// </summary>
        internal event EventHandler CurrentToolChanged;

        /// <summary>
        /// This method is called whenever the CurrentTool changes.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCurrentToolChanged(EventArgs e)
        {
            // Only SetTool raises this event; calling SetState directly does not.
            if (CurrentToolChanged != null) CurrentToolChanged(this, e);
        }

        #endregion

        #region Private Utilily Functions

        /// <summary>
        /// Inverse of FromEdit for names that SetTool and Tools exchange.
        /// </summary>
        static string ToEdit(string name)
        {
            return "Edit" + name;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Focus is taken first so keyboard modifiers and wheel input reach this control. Asking
        /// for the current state returns true without leaving and entering it again. _state is
        /// updated only after EnterState, so code run during EnterState still sees the previous
        /// state.
        /// </summary>
        private bool SetState(State state)
        {
            Focus();
            if (_state == state)
            {
                return true;
            }

            if (!LeaveState(_state))
            {
                return false;
            }

            EnterState(state);
            _state = state;
            return true;
        }

        /// <summary>
        /// Undoes what EnterState did for the given state. Pan, Zoom and any unlisted state share
        /// the default branch, which turns pan mode off. The shown branches always return true.
        /// </summary>
        private bool LeaveState(State state)
        {
            switch (state)
            {
                case State.Pan:
                case State.Zoom:
                default:
                    editorView.Cursor = System.Windows.Forms.Cursors.Arrow;
                    editorView.EnablePanMode(false);
                    editorView.MainImage.Cursor = System.Windows.Input.Cursors.Arrow;
                    break;
                // Hiding the ink canvas stops stroke input, and the perimeter fill is removed.
                case State.Repair:
                    inkCanvas.Visibility = Visibility.Hidden;
                    ToggleHideFill(false);
                    break;
                // Hides the rectangles and clears their VisualSource, whatever the zoom.
                case State.SampleColor:
                    searchPattern.Visibility = Visibility.Hidden;
                    searchTable.Visibility = Visibility.Hidden;
                    searchPattern.VisualSource = null;
                    searchTable.VisualSource = null;
                    break;
                case State.FindEdge:
                case State.FindHole:
                    editorView.MainImage.Cursor = System.Windows.Input.Cursors.Arrow;
                    break;
                case State.Edit:
                    break;
            }
            return true;

        }

        /// <summary>
        /// True from construction until SampleColor is first entered; after that, every search
        /// samples fresh colors from the rectangles. Clear does not set it back.
        /// </summary>
        private bool UseLastColors
        {
            get;
            set;
        }

        /// <summary>
        /// Zoom and any unlisted state fall into the default branch, so they behave like Pan on
        /// entry.
        /// </summary>
        private void EnterState(State state)
        {
            switch (state)
            {
                case State.Pan:
                default:
                    editorView.Cursor = Quaneren.UI.EditorCursors.Pan;
                    editorView.EnablePanMode(true);
                    editorView.MainImage.Cursor = EntityGraphics.GetCursor(EditorCursors.Pan);
                    break;
                // The ink transform is reset on entry so strokes use the current zoom.
                case State.Repair:
                    inkCanvas.Visibility = Visibility.Visible;
                    ToggleHideFill(true);
                    UpdateRepairScale();
                    break;
                case State.SampleColor:
                    // Rectangle positions are reset only on the first entry, because the flag is
                    // set to false just below.
                    if (UseLastColors)
                    {
                        InitializeSearchPositions();
                    }
                    searchPattern.Visibility = Visibility.Visible;
                    searchTable.Visibility = Visibility.Visible;
                    UseLastColors = false;
                    editorView.MainImage.Cursor = System.Windows.Input.Cursors.Arrow;
                    break;
                case State.FindEdge:
                case State.FindHole:
                    // A cross cursor marks that the next left click starts a search.
                    editorView.MainImage.Cursor = System.Windows.Input.Cursors.Cross;
                    break;
                case State.Edit:
                    break;
            }
        }


        /// <summary>
        /// The CAD Toolbar handles state stranitions
        /// </summary>
        private enum State
        {
            /// <summary>
            /// Pan is the first member, so the field's default value is Pan.
            /// </summary>
            Pan,
            Zoom,
            SampleColor,
            FindEdge,
            FindHole,
            Edit,
            Repair,
        }

        #endregion

        private State _state;

        #region Mouse Events

        /// <summary>
        /// Set by a middle press outside Pan state. It is cleared on any mouse up and when the
        /// pointer enters a search rectangle.
        /// </summary>
        private bool isButtonPanning = false;

        /// <summary>
        /// Left clicks depend on the state: Pan records the start point and selects the editor's
        /// Pan tool, Zoom and SampleColor ignore them, and FindEdge and FindHole run a search. A
        /// middle press starts manual panning except in Pan. A right click is marked handled in
        /// every state except Edit.
        /// </summary>
        private void mouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            switch (e.ChangedButton)
            {
                case MouseButton.Left:
                    System.Windows.Point imgclickpos = e.GetPosition(editorView.MainImage);
                    switch (_state)
                    {
                        case State.Zoom:
                        case State.SampleColor:
                            return;
                        case State.Pan:
                            _lastMousePoint = e.GetPosition(this);
                            editorView.SetTool(Pan.Name);
                            return;
                        case State.FindEdge:
                            Point2d searchStart = Transforms.GetPixelCoordinates(imgclickpos.ToPoint2d(), CalibratedImage, editorView.MainImage);
                            GroupTask findEdgesTaskGroup = new GroupTask("Find Edges");

                            // Only Ctrl held alone keeps the existing edges. Ctrl with Shift
                            // counts as not Control, so the edges are removed.
                            bool removedEdges = Keyboard.Modifiers != ModifierKeys.Control && _edges.Count > 0;
                            if (removedEdges)
                            {
                                // The count is taken once and index 0 is removed each time,
                                // because each Redo removes from the front of the shrinking list.
                                // Example: with 3 edges, three tasks each remove the current first
                                // edge.
                                for (int i = 0, count = _edges.Count; i < count; ++i)
                                {
                                    Task removeEdgeTask = new EdgeTask(_edges, _edges.ElementAt(0), null);
                                    removeEdgeTask.Redo();
                                    findEdgesTaskGroup.AddTask(removeEdgeTask);
                                }
                            }

                            // The removals above are already applied, so they are visible while
                            // the modal search runs.
                            Poly2d[] polys = FindEdges(searchStart);

                            if (polys != null)
                            {
                                IEnumerable<Edge> edges = Builders.BuildEdges(this, polys, Settings.Default);
                                foreach (Edge edge in edges)
                                {
                                    Task addEdgeTask = new EdgeTask(_edges, null, edge);
                                    addEdgeTask.Redo();
                                    findEdgesTaskGroup.AddTask(addEdgeTask);
                                }
                            }
                            // The group is recorded for undo when the search returned outlines
                            // or when existing edges were removed.
                            if (polys != null || removedEdges)
                            {
                                editorView.Document.AddTask(findEdgesTaskGroup);
                            }

                            e.Handled = true;
                            return;
                        // Holes are added next to the existing edges, and the group is recorded
                        // only when the search returned something.
                        case State.FindHole:
                            Point2d searchStart2 = Transforms.GetPixelCoordinates(imgclickpos.ToPoint2d(), CalibratedImage, editorView.MainImage);
                            GroupTask findHoleTaskGroup = new GroupTask("Find Hole");

                            Poly2d[] polys2 = FindHole(searchStart2);

                            if (polys2 != null)
                            {
                                IEnumerable<Edge> edges = Builders.BuildEdges(this, polys2, Settings.Default);
                                foreach (Edge edge in edges)
                                {
                                    Task addEdgeTask = new EdgeTask(_edges, null, edge);
                                    addEdgeTask.Redo();
                                    findHoleTaskGroup.AddTask(addEdgeTask);
                                }
                                editorView.Document.AddTask(findHoleTaskGroup);
                            }

                            e.Handled = true;
                            return;
                    }
                    break;
                case MouseButton.Middle:
                    // In Pan the left button already pans, so a middle press there is simply
                    // consumed.
                    if (_state == State.Pan) { e.Handled = true; return; }
                    isButtonPanning = true;
                    _lastMousePoint = e.GetPosition(this);
                    break;
                case MouseButton.Right:
                    // Only in Edit state can the right click pass on to other handlers.
                    if (_state != State.Edit) { e.Handled = true; }
                    break;
            }
        }

        private void mouseUp(object sender, MouseButtonEventArgs e)
        {
            isButtonPanning = false;
        }

        /// <summary>
        /// Pans with the left button in Pan state, or with the middle button in any other state
        /// after a middle press.
        /// </summary>
        private void mouseMove(object sender, MouseEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            if (((e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) && _state == State.Pan) ||
                ((e.MiddleButton == System.Windows.Input.MouseButtonState.Pressed) && _state != State.Pan && isButtonPanning))
            {
                System.Windows.Point currentMousePoint = e.GetPosition(this);
                System.Windows.Vector vector = currentMousePoint - _lastMousePoint;
                // Both transforms get the same delta so the edges stay over the overlay.
                EntityGraphics.Pan(edgeCanvas.RenderTransform as MatrixTransform, vector);
                EntityGraphics.Pan(overlay.RenderTransform as MatrixTransform, vector);
                if (_state == State.Repair)
                {
                    // Convert.ToInt32 rounds halves to even, so a delta of (2.5, -1.4) becomes (2,
                    // -1).
                    editorView.Pan(new System.Drawing.Point(Convert.ToInt32(vector.X), Convert.ToInt32(vector.Y)));
                }
                // Updating the last point makes the next move pan by its own delta only.
                _lastMousePoint = currentMousePoint;
            }
        }

        /// <summary>
        /// Handle the mouseWheel event for the DrawingPanel.
        /// We need to take into account the other zoom factors while keeping track of our zoom.
        /// </summary>
        /// <param name="e"></param>
        private void mouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // A zero delta counts as zooming out. Two steps up from 0.4 give 0.4 × 1.5 × 1.5 =
            // 0.9.
            double scale = (e.Delta > 0) ? CadShotView.ZoomFactor : 1.0 / CadShotView.ZoomFactor;
            System.Windows.Point center = e.GetPosition(this);

            _currentZoomFactor *= scale;
            // Zooms about the pointer position so the point under the cursor stays in place.
            EntityGraphics.Zoom(edgeCanvas.RenderTransform as MatrixTransform, center, scale);
            EntityGraphics.Zoom(overlay.RenderTransform as MatrixTransform, center, scale);
            UpdateSearchScale();
            UpdateRepairScale();
            if (_state == State.Repair)
            {
                // In Repair the editor view also gets the wheel event.
                editorView.DoMouseWheel(e);
            }
        }
        #endregion

        #region Ink Canvas

        /// <summary>
        /// Created on first use and then reused.
        /// </summary>
        private Brush _fill;

        Brush PerimeterFill
        {
            get
            {
                if (_fill == null)
                {
                    // Red at alpha 100 of 255, so the image stays visible under the fill.
                    _fill = new SolidColorBrush(Color.FromArgb(100, 255, 0, 0));
                }
                return _fill;
            }
        }

        /// <summary>
        /// Only the first edge, the perimeter, is filled or made transparent; other edges are left
        /// as they are.
        /// </summary>
        private void ToggleHideFill(bool fill)
        {
            if (_edges.Count > 0)
            {
                _edges[0].Shape.Fill = fill ? PerimeterFill : Brushes.Transparent;
            }
        }

        /// <summary>
        /// The stroke's outline is converted to inches; Ctrl held alone subtracts it from the
        /// perimeter, and anything else unions it. The strokes are then cleared, and the result is
        /// shown through the perimeter edge.
        /// </summary>
        void StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            System.Windows.Media.Geometry p = e.Stroke.GetGeometry();
            Poly2d poly = GeometryToPoly(p.GetOutlinedPathGeometry());

            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                SubtractStroke(poly);
            }
            else //replace or add to the perimeter
            {
                UnionStroke(poly);
            }

            inkCanvas.Strokes.Clear();
        }

        /// <summary>
        /// With no edges the perimeter is empty, so the union is formed with an empty polygon. The
        /// Key of the returned pair becomes the new perimeter.
        /// </summary>
        void UnionStroke(Poly2d poly)
        {
            Perimeter = Quaneren.Mathematics.PolygonSet.UnionPairSortHoles(poly, new Poly2d(Perimeter)).Key;
        }

        /// <summary>
        /// Only the largest piece left after subtraction is kept; areas 3 and 12 keep the 12. If no
        /// piece has a positive area, the empty array clears every edge through the Perimeter
        /// setter.
        /// </summary>
        void SubtractStroke(Poly2d poly)
        {
            IEnumerable<Point2d> largest = new Point2d[] { };
            double biggestArea = 0;
            foreach (var p in Quaneren.Mathematics.PolygonSet.SubtractPair(new Poly2d(Perimeter), poly))
            {
                double a = p.GetArea();
                if (a > biggestArea)
                {
                    largest = p;
                    biggestArea = a;
                }
            }
            Perimeter = largest;
        }

        /// <summary>
        /// Only the last figure of the outlined geometry is used. Each segment continues from the
        /// polygon's current last point, and the result is thinned to the material's minimum
        /// spacing.
        /// </summary>
        private Poly2d GeometryToPoly(PathGeometry path)
        {
            Poly2d poly = new Poly2d();

            PathFigure figure = path.Figures.Last();
            poly.Add(InkToInches(figure.StartPoint));
            foreach (PathSegment s in figure.Segments)
            {
                poly.Append(GetSegmentPoints(poly.Last(), s));
            }


            poly.Thin(Material.MinimumSpacing);
            return poly;
        }

        /// <summary>
        /// Line and polyline segments give their points. Bezier segments are rebuilt from the
        /// previous point plus their control points and interpolated. Any other segment type yields
        /// no points.
        /// </summary>
        private IEnumerable<Point2d> GetSegmentPoints(Point2d last, PathSegment s)
        {
            if (s is LineSegment)
            {
                yield return InkToInches((s as LineSegment).Point);
            }
            else if (s is PolyLineSegment)
            {
                foreach (var p in InkToInches((s as PolyLineSegment).Points))
                {
                    yield return p;
                }
            }
            else if (s is BezierSegment)
            {
                var bs = s as BezierSegment;
                Bezier2d bz = new Bezier2d(last, InkToInches(bs.Point1), InkToInches(bs.Point2), InkToInches(bs.Point3));
                foreach (var p in bz.GetInterpolatedCurve(2))
                {
                    yield return p;
                }
            }
            else if (s is PolyBezierSegment)
            {
                var bs = s as PolyBezierSegment;
                BezierGroup2d bz = new BezierGroup2d(new Point2d[] { last }.Concat(InkToInches(bs.Points)));
                foreach (var p in bz.GetInterpolatedCurve(2))
                {
                    yield return p;
                }
            }

        }

        private IEnumerable<Point2d> InkToInches(IEnumerable<System.Windows.Point> ps)
        {
            return ps.Select(p => InkToInches(p));
        }

        /// <summary>
        /// Built on first use after each invalidation. It scales by the current zoom, since 1 / (1
        /// / zoom) is the zoom itself (0.4 gives Scale(0.4)), and translates to where the edge
        /// canvas origin lies in ink canvas coordinates, found by going through screen coordinates.
        /// </summary>
        private GdiTransform2d InkTransform
        {
            get
            {
                if (_inkTm == null)
                {
                    // ink prefers to draw the layed canvas, but if the layer has scaled, it only uses the deepest scale, not the filtered scale.
                    double scale = 1 / _currentZoomFactor ;

                    System.Windows.Point pt_zerozero = edgeCanvas.PointToScreen(new System.Windows.Point(0, 0));
                    Point2d inkPixelOrigin = inkCanvas.PointFromScreen(pt_zerozero).ToPoint2d();
                    _inkTm = new GdiTransform2d();
                    _inkTm.Scale(1/scale);
                    _inkTm.Translate(inkPixelOrigin);
                }
                return _inkTm;
            }
        }

        /// <summary>
        /// After this the next read of InkTransform rebuilds it from the current layout.
        /// </summary>
        private void InvalidateInkTransform()
        {
            if (_inkTm != null)
            {
                _inkTm = null;
            }
        }

        /// <summary>
        /// The transformed point is divided by 96 to give inches.
        /// </summary>
        private Point2d InkToInches(System.Windows.Point p)
        {
            return InkTransform.GdiTransformDouble(p.X, p.Y) / 96.0;
        }

        /// <summary>
        /// Null until first used and after each invalidation.
        /// </summary>
        Quaneren.UI.GdiTransform2d _inkTm = null;
        #endregion
    }

}
