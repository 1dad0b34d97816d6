/*
 * Implements a WPF editor control that shows a background image on a render canvas and lets the
 * user paint colour layers, paint or erase graded quality zones, pick a colour, and hold a
 * perimeter and two markers. Tools are entered through the Begin methods and finished in ExitTool.
 * Finishing a tool renders the stroke to a PNG under the painting data folder, which then becomes
 * a paint layer or, through contour finding, a zone polygon. Every zone edit runs through one
 * shared polygon clipper and ends in ReplaceQualityZoneAction by way of the undo manager, which
 * swaps element visuals and canvas render descriptions in one call. Template parts are wired in
 * OnApplyTemplate, and the canvas's initial request builds the background and permits undo
 * execution. Cleanup reverses this and disposes resources on the render thread.
 */
using Quaneren.Common;
using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Core.Geometry;
using Quaneren.Core.Geometry.Clipping;
using Quaneren.Core.IO;
using Quaneren.Core.Nesting.Grades;
using Quaneren.Core.Plotting;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Editors;
using Quaneren.Presentation.Core.Editors.Imaging;
using Quaneren.Presentation.Core.Editors.States;
using Quaneren.Presentation.Core.Editors.Visuals;
using Quaneren.Presentation.Core.ExtensionMethods;
using Quaneren.Presentation.Core.Rendering;
using Quaneren.Presentation.Core.Rendering.Actions;
using Quaneren.Presentation.Core.Rendering.Elements;
using Quaneren.Presentation.Core.Rendering.Extensions;
using Quaneren.Presentation.Core.Rendering.Parameters;
using Quaneren.Presentation.Core.UndoRedo;
using Quaneren.Presentation.Imaging;
using Quaneren.Presentation.Imaging.Actions.Reports;
using Quaneren.Presentation.Imaging.Extensions;
using Quaneren.Presentation.Imaging.Helpers;
using Quaneren.Presentation.Imaging.States;
using Plugin.HideShot.Editor.Parameters;
using Plugin.HideShot.Editor.States;
using Plugin.HideShot.Editor.Tools;
using Plugin.HideShot.Editor.Tools.ColorPicking;
using Plugin.HideShot.Editor.Tools.Painting;
using Plugin.HideShot.Editor.Visuals;
using Plugin.HideShot.Perimeter;
using Plugin.HideShot.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;

namespace Plugin.HideShot.Editor
{
    [TemplatePart(Name = "PART_View", Type = typeof (Border))]
    [TemplatePart(Name = "PART_Canvas", Type = typeof (Quaneren.Presentation.Core.Rendering.Canvas))]
    [TemplatePart(Name = "PART_Overlay", Type = typeof (System.Windows.Controls.Canvas))]
    [TemplatePart(Name = "PART_PaintSurface", Type = typeof (System.Windows.Controls.Canvas))]
    public sealed class HidePerimeterEditor : BackgroundImageEditor, IHidePerimeterEditor
    {
        /// <summary>
        /// One clipper instance is shared by every clipping method. Each of them must call Clear
        /// after Execute, otherwise the paths from the previous operation stay loaded and get mixed
        /// into the next result.
        /// </summary>
        private readonly PolygonClipper _clipper = new PolygonClipper(ClipperOptions.None);

        /// <summary>
        /// Points the default style key at this type so the control picks up its own theme style
        /// and template, which provide the PART_ elements.
        /// </summary>
        static HidePerimeterEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (HidePerimeterEditor),
                                                     (PropertyMetadata) new FrameworkPropertyMetadata(typeof (HidePerimeterEditor)));
        }

        /// <summary>
        /// The undo manager starts with a single initial report. Executing undo or redo stays
        /// blocked until Canvas_InitialRequested permits it.
        /// </summary>
        public override Manager UndoRedoManager { get; set; } = new Manager( new PrimeReport( Plugin.HideShot.Properties.Resources.HideShot, "", "New", "" ), -1 );

        public HidePerimeterEditor(ToolMap toolMap, IHideShotSettings settings) : base(toolMap)
        {
            // Elements maps each element (marker, perimeter, zone or paint layer) to its visual.
            // The properties and clipping methods below read the editor's content from this
            // dictionary.
            Elements = new MarkerVisualDictionary();
            Settings = settings;
            // These subscriptions are removed again in Cleanup.
            Settings.PaintToolBrushTypeChanged += Settings_PaintToolBrushTypeChanged;
            Settings.PaintBrushSizeChanged += Settings_PaintBrushSizeChanged;
            Settings.SelectedGradeChanged += Settings_SelectedGradeChanged;
            Loaded += Editor_Loaded;
        }

        #region Events and Event Handlers

        /// <summary>
        /// Starts the render thread once, when the control is first loaded. The handler
        /// unsubscribes itself only after a successful start, so a load that happens before the
        /// template parts exist, or in the designer, leaves it subscribed for the next Loaded
        /// event.
        /// </summary>
        private void Editor_Loaded(object sender, RoutedEventArgs e)
        {
            if (View == null || Canvas == null || DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
            // Undo and redo stay blocked until the canvas has built the background in
            // Canvas_InitialRequested.
            UndoRedoManager.PreventExecutionFrom(this);
            Canvas.StartRenderThread(View.ActualWidth, View.ActualHeight, null);
            Loaded -= Editor_Loaded;
        }

        /// <summary>
        /// Tears the editor down. Undo execution and input are stopped first, so no tool or undo
        /// step runs against resources that are being released.
        /// </summary>
        public override void Cleanup()
        {
            UndoRedoManager.PreventExecutionFrom(this);
            InputEventManager.Register(false);
            Settings.PaintToolBrushTypeChanged -= Settings_PaintToolBrushTypeChanged;
            Settings.PaintBrushSizeChanged -= Settings_PaintBrushSizeChanged;
            Settings.SelectedGradeChanged -= Settings_SelectedGradeChanged;
            BindingOperations.ClearAllBindings(this);
            if (_factoryCts != null && !_factoryCts.IsCancellationRequested)
                _factoryCts.Cancel();
            SpatialGrid = null;
            // Releasing the background, image and visuals is handed to the canvas as a change
            // request, so they are disposed through the render side rather than directly from the
            // calling thread.
            Canvas.RequestChanges(new LocalFunctionParameter(() =>
                                                             {
                                                                 _background?.Dispose();
                                                                 BackgroundImage?.Dispose();
                                                                 Elements.Dispose();
                                                             }));
            // Template parts and undo history are cleared through QueueDispatch after the dispose
            // request, and only then is the render thread stopped.
            Canvas.QueueDispatch(() =>
                                 {
                                     ClearTemplateParts();
                                     UndoRedoManager.ClearAll();
                                 });
            Canvas.StopRenderThread();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The WPF canvas that a paint tool draws its live stroke on. SavePaintToImage renders this
        /// surface to a bitmap, so it must be set by OnApplyTemplate before any tool is finished.
        /// </summary>
        public System.Windows.Controls.Canvas PaintSurface { get; private set; }

        /// <summary>
        /// Contains settings relevant to the Hide Shot plugin.
        /// </summary>
        public IHideShotSettings Settings { get; }

        /// <summary>
        /// Provides access to image processing functionality.
        /// </summary>
        public IImageProcessor ImageProcessor { get; set; }

        /// <summary>
        /// Gets the <see cref="PaintLayer"/> elements in this editor.
        /// </summary>
        public IEnumerable<PaintLayer> PaintLayers => Elements.Keys.OfType<PaintLayer>();

        /// <summary>
        /// Gets the <see cref="QualityZoneElement"/> elements in this editor.
        /// </summary>
        /// <remarks>
        /// Is empty if none exist.
        /// </remarks>
        public IEnumerable<QualityZoneElement> Zones => Elements.Keys.OfType<QualityZoneElement>();

        /// <summary>
        /// Gets the perimeter.
        /// </summary>
        /// <remarks>
        /// Is null if it doesn't exist in this editor.
        /// </remarks>
        public PerimeterElement Perimeter => Elements.Keys.OfType<PerimeterElement>().FirstOrDefault();

        #region Events

        /// <summary>
        /// Raised after each ReplaceQualityZoneAction, and so after every zone add, remove, clip,
        /// undo or redo.
        /// </summary>
        public event EventHandler QualityZonesChanged;
        /// <summary>
        /// Raised after paint layers are added or removed, including when RebuildBackgroundVisual
        /// drops them.
        /// </summary>
        public event EventHandler PaintLayersChanged;

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Returns false when there is no view yet, as well as when focusing fails.
        /// </summary>
        public bool FocusView() => View?.Focus() ?? false;

        private void OnPaintLayersChanged() => PaintLayersChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// These three settings handlers move keyboard focus back to the view whenever the brush
        /// type, brush size or grade changes.
        /// </summary>
        private void Settings_PaintBrushSizeChanged(object sender, EventArgs e) => FocusView();

        private void Settings_PaintToolBrushTypeChanged(object sender, EventArgs e) => FocusView();

        private void Settings_SelectedGradeChanged(object sender, EventArgs e) => FocusView();

        /// <summary>
        /// Creates visuals for markers, perimeters and zones only. Paint layers never pass through
        /// here; their PaintVisual objects are built directly in FinishPainting and AddPaintLayers.
        /// </summary>
        protected override ElementVisual CreateElementVisual(Element element)
        {
            switch (element)
            {
                case MarkerElement marker:
                    return new MarkerVisual(marker, this);
                case PerimeterElement perimeter:
                    return new PerimeterVisual(perimeter, this);
                case QualityZoneElement zone:
                    return new QualityZoneVisual(zone, this);
                default:
                    throw new ArgumentException("Unsupported element type.");
            }
        }

        /// <summary>
        /// Same mapping as the overload above, but passes the previous visual to the new one.
        /// </summary>
        protected override ElementVisual CreateElementVisual(Element element, ElementVisual oldVisual)
        {
            switch (element)
            {
                case MarkerElement marker:
                    return new MarkerVisual(marker, oldVisual, this);
                case PerimeterElement perimeter:
                    return new PerimeterVisual(perimeter, oldVisual, this);
                case QualityZoneElement zone:
                    return new QualityZoneVisual(zone, oldVisual, this);
                default:
                    throw new ArgumentException("Unsupported element type.");
            }
        }

        /// <summary>
        /// Every operation in this editor, whatever its type, gets an EmptyReport.
        /// </summary>
        public override OperationReport GetOperationReport(OperationReportType type, object elementChanges,
                                                           IReadOnlyCollection<Element> elements) => new EmptyReport();

        /// <summary>
        /// The hide marker is the first MarkerElement flagged IsHideMarker. Its canvas location is
        /// converted to image coordinates, and InvalidPoint is returned when there is no such
        /// marker.
        /// </summary>
        public Point2d GetHideMarkerLocation()
        {
            MarkerElement marker = Elements.Keys.OfType<MarkerElement>().FirstOrDefault(m => m.IsHideMarker);

            if (marker != null)
                return GetImagePointFromCanvasPoint(marker.Location.ToPoint()).ToPoint();

            return Point2d.InvalidPoint;
        }

        /// <summary>
        /// The background marker is the first MarkerElement without the hide flag, converted the
        /// same way as the hide marker.
        /// </summary>
        public Point2d GetBackgroundMarkerLocation()
        {
            MarkerElement marker = Elements.Keys.OfType<MarkerElement>().FirstOrDefault(m => !m.IsHideMarker);

            if (marker != null)
                return GetImagePointFromCanvasPoint(marker.Location.ToPoint()).ToPoint();

            return Point2d.InvalidPoint;
        }

        public bool HasPerimeter() => Perimeter != null;

        /// <summary>
        /// When cancel is true, the tool is cleaned up and the state drops to None without
        /// committing anything. Otherwise the stroke is committed according to the current state,
        /// and CurrentState itself is left unchanged; each Finish method only resets its tool.
        /// </summary>
        public override void ExitTool(bool cancel)
        {
            if (cancel)
            {
                TryCleanupToolState();
                CurrentState = new None();
                return;
            }

            switch (CurrentState)
            {
                case States.Painting painting:
                    FinishPainting(painting);
                    break;
                case Grading grading:
                    FinishGrading(grading);
                    break;
                case Erasing erasing:
                    FinishErasingZones(erasing);
                    break;
                case ColorPicking picker:
                    FinishColorPicking(picker);
                    break;
            }
        }

        /// <summary>
        /// Turns the finished stroke into a saved paint layer and registers it as an undoable step.
        /// Undo removes the layer and redo adds it; CleanupAddPaintLayer is passed as the
        /// operation's cleanup.
        /// </summary>
        private void FinishPainting(States.Painting state)
        {
            PaintLayer layer = SavePaintToImage(state.Tool);
            PaintVisual visual = new PaintVisual(layer, this, this);
            AddPaintHelper helper = new AddPaintHelper(new Dictionary<PaintLayer, PaintVisual> {{layer, visual}}, true);
            Action<AddPaintHelper> undoAction = RemovePaint;
            Action<AddPaintHelper> redoAction = AddPaint;

            UndoRedoManager.DualAction(helper, undoAction, redoAction, GetOperationReport(OperationReportType.Add, null, new Element[0]),
                                       CleanupAddPaintLayer);
            state.Tool.Reset();
        }

        /// <summary>
        /// Stores the sampled colour as the paint colour and requests a brush for it.
        /// </summary>
        private void FinishColorPicking(ColorPicking state)
        {
            SetSelectedPaintColor(state.Tool.Color);
        }

        /// <summary>
        /// The erase stroke becomes a zone with no grade. Zones whose bounds intersect it are
        /// grouped by grade, and each group has the stroke subtracted. For example, two grade-A
        /// zones and one grade-B zone give two Difference runs, and every resulting piece keeps its
        /// group's grade.
        /// </summary>
        private void FinishErasingZones(Erasing state)
        {
            QualityZoneElement zone = GetZoneElementFromPaint(state.Tool, null);

            if (zone != null)
            {
                List<QualityZoneElement> intersecting = Zones.Where(z => z.Bounds.Intersects(zone.Bounds)).ToList();

                if (intersecting.Any())
                {
                    List<QualityZoneElement> newZones = new List<QualityZoneElement>();
                    List<QualityZoneElement> replacedZones = new List<QualityZoneElement>();

                    // The first list from ClipZones holds the original zones to remove, and the
                    // second holds the clipped pieces to add. They are passed to SingleAction in
                    // that order, as ReplaceQualityZoneAction's oldItems and newItems.
                    foreach (IGrouping<Grade, QualityZoneElement> zones in intersecting.GroupBy(z => z.Grade))
                    {
                        (List<QualityZoneElement> nz, List<QualityZoneElement> rz) = ClipZones(zones.ToList(), new List<QualityZoneElement> {zone}, ClipType.Difference, zones.Key);
                        newZones.AddRange(nz);
                        replacedZones.AddRange(rz);
                    }

                    UndoRedoManager.SingleAction<ReadOnlyCollection<QualityZoneElement>>(newZones.AsReadOnly(), replacedZones.AsReadOnly(),
                                                     ReplaceQualityZoneAction,
                                                     GetOperationReport(OperationReportType.Add, null, new Element[0]));
                }
            }

            state.Tool.Reset();
        }

        /// <summary>
        /// Adds a painted zone of the tool's grade. The new shape is first cut away wherever it
        /// overlaps intersecting zones of other grades, so existing zones of other grades are left
        /// intact. The remaining pieces are then unioned with intersecting zones of the same grade,
        /// which get replaced by the merged outlines.
        /// </summary>
        private void FinishGrading(Grading state)
        {
            QualityZoneElement zone = GetZoneElementFromPaint(state.Tool, state.Tool.Grade);

            if (zone != null)
            {
                List<QualityZoneElement> intersecting = Zones.Where(z => z.Bounds.Intersects(zone.Bounds)).ToList();
                
                List<QualityZoneElement> newZones = new List<QualityZoneElement>();
                List<QualityZoneElement> replacedZones = new List<QualityZoneElement>();
                
                if (intersecting.Any())
                {
                    // Item2 holds the new zone minus the other-grade zones, tagged with the new
                    // grade. If there are no other-grade zones, this is simply the new zone's
                    // outline.
                    List<QualityZoneElement> clippingZones = ClipZones(new List<QualityZoneElement>{zone}, intersecting.Where(z => z.Grade.Id != zone.Grade.Id).ToList(),
                                                                       ClipType.Difference, zone.Grade).Item2;
                    (newZones, replacedZones) = ClipZones(intersecting.Where(z => z.Grade.Id == zone.Grade.Id).ToList(), clippingZones, ClipType.Union,
                                                          zone.Grade);
                }
                else
                {
                    // Nothing overlaps, so the painted zone is added as it is and nothing is
                    // removed.
                    replacedZones.Add(zone);
                }

                PerimeterElement perimeter = Perimeter;

                if (perimeter != null)
                {
                    // Additions are cut to the perimeter when one exists. If the cut leaves
                    // nothing, the unclipped zones are kept instead of an empty result.
                    List<QualityZoneElement> clipped = ClipZonesToPerimeter(perimeter, replacedZones, zone.Grade);

                    if (clipped.Any())
                        replacedZones = clipped;
                }

                UndoRedoManager.SingleAction<ReadOnlyCollection<QualityZoneElement>>(newZones.AsReadOnly(), replacedZones.AsReadOnly(),
                                                 ReplaceQualityZoneAction, GetOperationReport(OperationReportType.Add, null, new Element[0]));
            }

            state.Tool.Reset();
        }

        /// <summary>
        /// Saves the stroke to a PNG and traces contours in that file. Each image-space contour
        /// point is converted to canvas space and shifted by the layer location, with its Y
        /// negated. The points of all contours are concatenated into one list for a single zone,
        /// and the method returns null when no contour is found.
        /// </summary>
        private QualityZoneElement GetZoneElementFromPaint(PaintTool tool, Grade grade)
        {
            PaintLayer paintLayer = SavePaintToImage(tool);

            string imagePath = Path.Combine(HideShotConstants.PaintingDataFolder, paintLayer.Name);

            Point2d location = new Point2d(paintLayer.Location.X, -paintLayer.Location.Y);
            List<Point2d> points =
                ImageProcessor.FindContours(imagePath, ImageProcessor.DefaultMinimumContourSize)
                              .SelectMany(p => p)
                              .Select(p => location + GetCanvasPointFromImagePoint(p.ToPoint()).ToPoint())
                              .ToList();

            return points.Any() ? new QualityZoneElement(points, grade) : null;
        }

        /// <summary>
        /// Intersects each zone with the perimeter on its own, which is why the clipper is cleared
        /// inside the loop. Perimeter points are stored relative to its Location and are shifted
        /// into absolute coordinates first. Hole nodes are dropped, and each piece gets newGrade
        /// or, when that is null, its source zone's grade.
        /// </summary>
        private List<QualityZoneElement> ClipZonesToPerimeter(PerimeterElement perimeter, IEnumerable<QualityZoneElement> zones, Grade newGrade = null)
        {
            PolygonPath perimeterPoints =
                new PolygonPath(perimeter.Points.Select(p => p + perimeter.Location));
            List<QualityZoneElement> updated = new List<QualityZoneElement>();

            foreach (QualityZoneElement zone in zones)
            {
                _clipper.AddPath(new PolygonPath(zone.Perimeter), PolyType.Subject, true);
                _clipper.AddPath(perimeterPoints, PolyType.Clip, true);
                if (_clipper.Execute(ClipType.Intersection, PolyFillType.NonZero, PolyFillType.NonZero, out PolyTree resultPaths)
                    && resultPaths.AllPolys.Any())
                {
                    updated.AddRange(resultPaths.AllPolys
                        .Where(p => !p.IsHoleNode())
                        .Select(path => new QualityZoneElement(
                            path.Polygon.Select(p => p.ToPoint2d()).ToList(), newGrade ?? zone.Grade))
                    );
                }

                _clipper.Clear();
            }

            return updated;
        }

        /// <summary>
        /// Runs one Boolean operation with all zones as subjects and all clipping zones as clip
        /// paths, giving non-hole result polygons of resultGrade. On success, the first list is the
        /// input zones and the second is the result. If Execute fails, the first list is empty and
        /// the second is just the clipping zones.
        /// </summary>
        private (List<QualityZoneElement>, List<QualityZoneElement>) ClipZones(IReadOnlyCollection<QualityZoneElement> zones, IReadOnlyCollection<QualityZoneElement> clippingZones, ClipType clipType,
                                                     Grade resultGrade)
        {
            List<QualityZoneElement> newZones = new List<QualityZoneElement>();
            List<QualityZoneElement> replacedZones = new List<QualityZoneElement>();
            
            _clipper.AddPaths(new PolygonPaths(zones.Select(z => z.Perimeter)), PolyType.Subject, true);
            _clipper.AddPaths(new PolygonPaths(clippingZones.Select(z => z.Perimeter)), PolyType.Clip, true);
            if (_clipper.Execute(clipType, PolyFillType.NonZero, PolyFillType.NonZero, out PolyTree resultPaths))
            {
                newZones.AddRange(zones);
                replacedZones.AddRange(resultPaths.AllPolys
                                                  .Where(p => !p.IsHoleNode())
                                                  .Select(path => new QualityZoneElement(path.Polygon.Select(p => p.ToPoint2d()).ToList(), resultGrade)));
            }
            else
            {
                replacedZones.AddRange(clippingZones);
            }

            _clipper.Clear();
            return (newZones, replacedZones);
        }
        
        /// <summary>
        /// Finds the parts of the perimeter that no zone covers by taking the perimeter minus all
        /// zones. Holes and polygons with 10 or fewer vertices are dropped, and the rest are passed
        /// through RemoveJaggedOutliers. The zones are only returned, not added, and the list is
        /// empty when there is no perimeter.
        /// </summary>
        public List<QualityZoneElement> CreateZonesFromEmptySpace(Grade grade)
        {
            List<QualityZoneElement> newZones = new List<QualityZoneElement>();
            PerimeterElement perimeterElement = Perimeter;

            if (perimeterElement == null)
                return newZones;

            _clipper.AddPaths(new PolygonPaths(Zones.Select(z => z.Perimeter)), PolyType.Clip, true);
            _clipper.AddPath(new PolygonPath(perimeterElement.Points.Select(p => p + perimeterElement.Location)), PolyType.Subject, true);
            
            if (_clipper.Execute(ClipType.Difference, PolyFillType.NonZero, PolyFillType.NonZero, out PolyTree resultPaths)
                && resultPaths.AllPolys.Any())
            {    
                newZones.AddRange(resultPaths.AllPolys
                                             .Where(p => !p.IsHoleNode() && p.Polygon.Count > 10)
                                             .Select(path => path.Polygon.Select(p => p.ToPoint2d()).ToList())
                                             .Select(poly => new QualityZoneElement(PerimeterUtilities.RemoveJaggedOutliers(poly), grade)));
            }

            _clipper.Clear();
            return newZones;
        }

        /// <summary>
        /// Undoable removal: every current zone goes out and an empty collection comes in.
        /// </summary>
        public void RemoveAllQualityZones()
        {
            ReadOnlyCollection<QualityZoneElement> qualityZones = Zones.ToList().AsReadOnly();
            UndoRedoManager.SingleAction(qualityZones, new ReadOnlyCollection<QualityZoneElement>(new List<QualityZoneElement>()), ReplaceQualityZoneAction, GetOperationReport(OperationReportType.Remove, null, qualityZones));
        }

        /// <summary>
        /// Undoable removal of all paint layers. The AddPaint and RemovePaint roles are swapped
        /// compared with FinishPainting, so undo adds the layers back and redo removes them again.
        /// CleanupRemovePaintLayer handles disposal.
        /// </summary>
        public void RemoveAllPaintLayers()
        {
            Dictionary<PaintLayer, PaintVisual> paint = PaintLayers.ToDictionary(p => p, p => Elements[p] as PaintVisual);
            AddPaintHelper helper = new AddPaintHelper(paint, true);
            Action<AddPaintHelper> action = AddPaint;
            Action<AddPaintHelper> action2 = RemovePaint;

            UndoRedoManager.DualAction(helper, action, action2, GetOperationReport(OperationReportType.Remove, null, new Element[0]), CleanupRemovePaintLayer);
        }

        /// <summary>
        /// Undoable addition: nothing is removed and the given zones come in.
        /// </summary>
        public void AddQualityZones(List<QualityZoneElement> zones)
        {
            UndoRedoManager.SingleAction<ReadOnlyCollection<QualityZoneElement>>(
                new List<QualityZoneElement>().AsReadOnly(), zones.AsReadOnly(), ReplaceQualityZoneAction,
                GetOperationReport(OperationReportType.Add, null, new Element[0]));
        }

        /// <summary>
        /// Applies one zone replacement. The render descriptions of oldItems are removed and their
        /// visuals are created fresh for newItems. Both changes go to the canvas in one
        /// ReplaceRenderDescriptions call, so the removal and addition are applied together. Each
        /// old zone is looked up in Elements, so it must currently be present.
        /// </summary>
        internal void ReplaceQualityZoneAction(ReadOnlyCollection<QualityZoneElement> oldItems, ReadOnlyCollection<QualityZoneElement> newItems)
        {
            RenderDescriptions removedDescriptions = new RenderDescriptions();
            RenderDescriptions addedDescriptions = new RenderDescriptions();

            // clean-up
            foreach (QualityZoneElement zone in oldItems)
            {
                removedDescriptions.AddRange(Elements[zone].RenderDescriptions);
                Elements.Remove(zone);
            }

            // add new stuff
            foreach (QualityZoneElement zone in newItems)
            {
                ElementVisual visual = CreateElementVisual(zone);
                addedDescriptions.AddRange(visual.RenderDescriptions);
                Elements.Add(zone, visual);
            }

            Canvas.ReplaceRenderDescriptions(removedDescriptions, addedDescriptions, false);
            QualityZonesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Renders the whole paint surface to a bitmap, crops it to the stroke's bounds, and saves
        /// the crop as a PNG named after the new layer. A click without a drag has zero width or
        /// height, so a square the size of the stroke width is centred on the mouse-down point
        /// instead. For example, width 20 at (100,50) gives the square from (90,40) to (110,60).
        /// </summary>
        private PaintLayer SavePaintToImage(PaintTool tool)
        {
            RectangularBounds bounds = new RectangularBounds(tool.Points.ToList());
            IEnumerable<Point2d> points;

            if (Math.Abs(bounds.Width) < double.Epsilon || Math.Abs(bounds.Height) < double.Epsilon)
            {
                double halfSize = tool.StrokeWidth * 0.5;
                Point tempPoint = tool.MouseDownPoint;

                bounds = new RectangularBounds(new[] {new Point2d(tempPoint.X - halfSize, tempPoint.Y - halfSize),
                                                      new Point2d(tempPoint.X + halfSize, tempPoint.Y + halfSize)});
                points = new[] {Canvas.GetCanvasPoint(tempPoint).ToPoint()};
            }
            else
            {
                // For a real drag, the bounds of the stroke's points are widened by the stroke
                // width so the brush edges stay inside the crop.
                bounds = bounds.Inflate(new Point2d(tool.StrokeWidth, tool.StrokeWidth));
                points = tool.CanvasPoints;
            }

            RenderTargetBitmap rtb = new RenderTargetBitmap((int) PaintSurface.RenderSize.Width, (int) PaintSurface.RenderSize.Height, Ppi, Ppi, PixelFormats.Default);
            rtb.Render(PaintSurface);

            // The crop rectangle is truncated to integers and constrained to the bitmap's pixel
            // size, so a stroke near the edge never asks for pixels outside the render.
            Int32Rect boundsRect = new Int32Rect((int) bounds.Min.X, (int) bounds.Min.Y, (int) bounds.Width, (int) bounds.Height)
                .Constrain(new Int32Rect(0, 0, rtb.PixelWidth - 1, rtb.PixelHeight - 1));
            CroppedBitmap cb = new CroppedBitmap(rtb, boundsRect);

            PaintLayer layer = new PaintLayer(GetImagePoint(bounds.Min.ToPoint()).ToPoint(), boundsRect.ToImageSpace(this), Settings.SelectedPaintColor, points,
                                              tool.BrushType, Settings.PaintBrushSize);
            // The saved PNG is scaled down by the viewer's scale factor, so that it matches image
            // resolution. For example, a 200x100 crop at scale factor 2 is saved as 100x50.
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(ConvertToDrawingBitmap(cb), (int) (cb.PixelWidth / Canvas.Viewer.ScaleFactor), (int) (cb.PixelHeight / Canvas.Viewer.ScaleFactor)))
                bmp.Save(Path.Combine(HideShotConstants.PaintingDataFolder, layer.Name), System.Drawing.Imaging.ImageFormat.Png);
            
            return layer;
        }

        /// <summary>
        /// Adds every layer and its visual to Elements, pushes their render descriptions to the
        /// canvas and raises PaintLayersChanged. The element-collection event is raised only when
        /// the helper asks for it, and AddPaintLayers turns it off.
        /// </summary>
        private void AddPaint(AddPaintHelper helper)
        {
            foreach (KeyValuePair<PaintLayer, PaintVisual> kvp in helper.Layers)
                Elements.Add(kvp.Key, kvp.Value);

            Canvas.AddRenderDescriptions(helper.Layers.Values.SelectMany(l => l.RenderDescriptions), RenderDescriptionFlags.None);

            OnPaintLayersChanged();

            if (helper.RaiseCollectionChangedEvent)
                OnElementCollectionChanged(null);
        }

        /// <summary>
        /// Reverses AddPaint. Unlike AddPaint, it always raises the element-collection event.
        /// </summary>
        private void RemovePaint(AddPaintHelper helper)
        {
            foreach (PaintLayer layer in helper.Layers.Keys)
                Elements.Remove(layer);

            Canvas.RemoveRenderDescriptions(helper.Layers.Values.SelectMany(l => l.RenderDescriptions), false);

            OnPaintLayersChanged();

            OnElementCollectionChanged(null);
        }

        /// <summary>
        /// Runs as the cleanup for a paint-adding operation, but acts only when its changes are not
        /// currently applied, meaning the layer was undone. It then disposes the visuals through
        /// the canvas and deletes the PNG named after the first layer.
        /// </summary>
        private void CleanupAddPaintLayer(Operation op)
        {
            if (op.AreChangesCurrentlyApplied) return;
            DualActionOperation<AddPaintHelper> operation = (DualActionOperation<AddPaintHelper>) op;
            Canvas.RequestChanges(new LocalFunctionParameter(() =>
                                                             {
                                                                 operation.Item.Layers.ForEach(p => p.Value.Dispose());
                                                             }));
            FileUtilities.DeleteFile(Path.Combine(HideShotConstants.PaintingDataFolder, operation.Item.Layers.Any() ? operation.Item.Layers.First().Key.Name : ""));
        }

        /// <summary>
        /// The counterpart for a removal operation. It acts only while the removal is applied,
        /// meaning the layers are gone, and then disposes the visuals and deletes the first layer's
        /// PNG.
        /// </summary>
        private void CleanupRemovePaintLayer(Operation op)
        {
            if (!op.AreChangesCurrentlyApplied) return;
            DualActionOperation<AddPaintHelper> operation = (DualActionOperation<AddPaintHelper>) op;
            Canvas.RequestChanges(new LocalFunctionParameter(() =>
                                                             {
                                                                 operation.Item.Layers.ForEach(p => p.Value.Dispose());
                                                             }));
            FileUtilities.DeleteFile(Path.Combine(HideShotConstants.PaintingDataFolder, operation.Item.Layers.Any() ? operation.Item.Layers.First().Key.Name : ""));
        }

        /// <summary>
        /// Goes from a WPF bitmap to a GDI+ bitmap by encoding PNG into memory and decoding it
        /// back. The decoded bitmap is copied into a new Bitmap because a GDI+ bitmap built from a
        /// stream needs that stream to stay open, and this one is disposed on return.
        /// </summary>
        private static System.Drawing.Bitmap ConvertToDrawingBitmap(BitmapSource image)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                PngBitmapEncoder enc = new PngBitmapEncoder();
                BitmapFrame frame = BitmapFrame.Create(image);
                enc.Frames.Add(frame);
                enc.Save(outStream);
                using (System.Drawing.Bitmap decoded = new System.Drawing.Bitmap(outStream))
                    return new System.Drawing.Bitmap(decoded);
            }
        }

        private void TryCleanupToolState() => (CurrentState as IToolState)?.CleanupTool();


        /// <summary>
        /// Tools can be started only from viewer navigation or from no state. Otherwise the Begin
        /// methods below return without doing anything.
        /// </summary>
        private bool CanEnterTool() => CurrentState is ViewerNavigation || CurrentState is None;

        /// <summary>
        /// Each Begin method cleans up any leftover tool, installs a new tool and its state, and
        /// focuses the view so the tool receives input.
        /// </summary>
        public void BeginColorPicking()
        {
            if (!CanEnterTool()) return;
            TryCleanupToolState();
            PickerTool tool = new PickerTool(this);
            CurrentState = new ColorPicking(tool);
            FocusView();
        }

        public void BeginPainting(IHideShotSettings settings)
        {
            if (!CanEnterTool()) return;
            TryCleanupToolState();
            PaintTool tool = new PaintTool(this, settings);
            CurrentState = new States.Painting(tool);
            FocusView();
        }

        public void BeginPaintingGrades(IHideShotSettings settings, Grade grade)
        {
            if (!CanEnterTool()) return;
            TryCleanupToolState();
            PaintZonesTool tool = new PaintZonesTool(this, settings, grade);
            CurrentState = new Grading(tool);
            FocusView();
        }

        public void BeginErasingGrades(IHideShotSettings settings)
        {
            if (!CanEnterTool()) return;
            TryCleanupToolState();
            EraseZonesTool tool = new EraseZonesTool(this, settings);
            CurrentState = new Erasing(tool);
            FocusView();
        }

        /// <summary>
        /// The brush is requested through the canvas, which comes back through
        /// Canvas_ChangesRequested to AddBrush, before listeners are told about the new colour.
        /// </summary>
        public void SetSelectedPaintColor(Color color)
        {
            Settings.SelectedPaintColor = color;
            Canvas.RequestChanges(new AddBrushParameter(color));
            SelectedPaintColorChanged?.Invoke(this, EventArgs.Empty);
        }
        
        #region Events

        public event EventHandler SelectedPaintColorChanged;

        #endregion

        /// <summary>
        /// Adds the two markers, with only the first flagged as the hide marker, through the base
        /// add action.
        /// </summary>
        public void AddHideMarkers(Point2d hideLocation, Point2d backgroundLocation)
        {
            MarkerElement[] markers = {new MarkerElement(hideLocation, true), new MarkerElement(backgroundLocation, false)};
            AddElementsAction(new AddElementsHelper(markers, null, false));
        }

        /// <summary>
        /// Rebuilds paint layers from data, for example loaded layers. A brush is ensured for each
        /// layer's colour, each layer is rendered offscreen, and its PNG is written to the painting
        /// data folder. Layers with no render descriptions, no image, or any exception are dropped
        /// instead of failing the whole call.
        /// </summary>
        public void AddPaintLayers(IEnumerable<PaintLayer> paintLayers)
        {
            Dictionary<PaintLayer, PaintVisual> layers = new Dictionary<PaintLayer, PaintVisual>();
            foreach (PaintLayer layer in paintLayers)
            {
                AddBrush(new AddBrushParameter(layer.Color));
                layers.Add(layer, new PaintVisual(layer, this, this));
            }

            List<SharpDX.Direct2D1.Brush> brushes = Canvas.Brushes.ToList();
            foreach (KeyValuePair<PaintLayer, PaintVisual> kvp in layers.ToList())
            {
                try
                {
                    if (!kvp.Value.RenderDescriptions.Any())
                    {
                        layers.Remove(kvp.Key);
                        continue;
                    }

                    // The union of all render-description bounds gives the area of the layer that
                    // is actually drawn.
                    RectangularBounds imageBounds = kvp.Value.RenderDescriptions[0].Element.Bounds.ToRectangularBounds();

                    for (int i = 1; i < kvp.Value.RenderDescriptions.Count; i++)
                        imageBounds = imageBounds.Combine(kvp.Value.RenderDescriptions[i].Element.Bounds.ToRectangularBounds());
                    
                    RectangularBounds layerBounds = kvp.Key.GetBounds();

                    using (RenderToBitmapGenerator generator = new RenderToBitmapGenerator(new SharpDX.Size2((int) layerBounds.Width, (int) layerBounds.Height)))
                    {
                        SharpDX.RectangleF bounds = imageBounds.ToRectangleF();
                        // Grows the drawn area evenly so it matches the layer size. For example, a
                        // drawn width of 80 in a layer 100 wide is inflated by 10 on each side.
                        bounds.Inflate(((float) layerBounds.Width - bounds.Width) * 0.5f, ((float) layerBounds.Height - bounds.Height) * 0.5f);
                        BitmapSource image = generator.GetImage(bounds, kvp.Value.RenderDescriptions, brushes) as BitmapSource;

                        if (image == null)
                        {
                            layers.Remove(kvp.Key);
                            continue;
                        }

                        ConvertToDrawingBitmap(image).Save(Path.Combine(HideShotConstants.PaintingDataFolder, kvp.Key.Name), System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
                catch
                {
                    layers.Remove(kvp.Key);
                }
            }

            // The layers are added directly, not as an undo step, and without the
            // element-collection event.
            AddPaint(new AddPaintHelper(layers, false));
        }

        /// <summary>
        /// Swaps the background image, disposing the old one only when asked. The background's
        /// render descriptions and all paint layers are removed without an undo step, because the
        /// layers were made against the old image. The background visual is then rebuilt.
        /// </summary>
        public override void RebuildBackgroundVisual(System.Drawing.Bitmap image, bool cleanupBackground)
        {
            if (cleanupBackground)
                BackgroundImage.Dispose();

            BackgroundImage = image;

            RenderDescriptions removedDescriptions = new RenderDescriptions(_background.RenderDescriptions);
                
            foreach (PaintLayer layer in PaintLayers.ToList())
            {
                removedDescriptions.AddRange(Elements[layer].RenderDescriptions);
                Elements.Remove(layer);
            }
                
            OnPaintLayersChanged();

            Canvas.RemoveRenderDescriptions(removedDescriptions, true);

            BuildBackgroundVisual(new BackgroundImageHelper(BackgroundImage, Canvas, GetTransformedImageBounds()));
        }

        /// <summary>
        /// Replaces the perimeter with the new one, containing new points.
        /// </summary>
        /// <param name="points">New perimeter points.</param>
        public void ReplaceHidePerimeter(IReadOnlyList<Point2d> points)
        {
            // Elements and render descriptions are changed directly here. Only the clipping of
            // zones to the new perimeter is recorded as an undo step.
            RenderDescriptions removedDescriptions = new RenderDescriptions();
            RenderDescriptions addedDescriptions = new RenderDescriptions();

            // Remove existing entity
            Element element = Elements.Keys.FirstOrDefault(e => e is PerimeterElement);
            
            if (element != null)
            {
                removedDescriptions.AddRange(Elements[element].RenderDescriptions);
                Elements.Remove(element);
            }

            if (points.Any())
            {
                // The perimeter's location is set to minus half the image width and height, so its
                // points, which are relative to that location, are placed against an image centred
                // on the origin.
                PerimeterElement ele = new PerimeterElement(new Point2d(-BackgroundImage.Width * 0.5, -BackgroundImage.Height * 0.5), points);
                ElementVisual visual = CreateElementVisual(ele);
                Elements.Add(ele, visual);
                    
                addedDescriptions.AddRange(visual.RenderDescriptions);
                ReadOnlyCollection<QualityZoneElement> qzes = Zones.ToList().AsReadOnly();

                // Existing zones are cut to the new perimeter. If nothing remains inside it, the
                // zones are left as they are.
                List<QualityZoneElement> clippedQZs = ClipZonesToPerimeter(ele, qzes);

                if (clippedQZs.Any())
                    UndoRedoManager.SingleAction(qzes, clippedQZs.AsReadOnly(), ReplaceQualityZoneAction, GetOperationReport(OperationReportType.Add, null, new Element[0]));
            }

            // The canvas is updated only when a perimeter was removed or added.
            if (removedDescriptions.Any() || addedDescriptions.Any())
                Canvas.ReplaceRenderDescriptions(removedDescriptions, addedDescriptions, false);
        }

        /// <inheritdoc />
        public override void ZoomSelected() {}
        /// <inheritdoc />
        public override bool CanZoomSelected() => false;

        /// <inheritdoc />
        public override void ZoomAll()
        {
            // Besides the base zoom, listeners get ZoomAllRequested so they can react to the same
            // request.
            base.ZoomAll();
            ZoomAllRequested?.Invoke(this, EventArgs.Empty);
        }

        #region Events

        public event EventHandler ZoomAllRequested;

        #endregion

        #region Event Handlers

        /// <summary>
        /// Adds a canvas brush for a colour only once. Later requests for a colour already in
        /// Brushes.User reuse the existing brush.
        /// </summary>
        private void AddBrush(AddBrushParameter parameter)
        {
            if (!Brushes.User.ContainsKey(parameter.Color))
                Brushes.User.Add(parameter.Color, Canvas.AddBrush(parameter.Color));
        }
        
        /// <summary>
        /// Indexes every element visual by its hit-testable bounds over the canvas bounds, for hit
        /// testing.
        /// </summary>
        public override void BuildSpatialGrid()
        {
            SpatialGrid = new SpatialGrid<IHitTestableVisual>(Canvas.Bounds.ToRectangularBounds(), Elements.Values.Cast<IHitTestableVisual>().ToList(),
                                                              v => ((ElementVisual) v).GetHitTestableBounds(), new Size(0.0195, 0.0195),
                                                              10);
        }

        /// <summary>
        /// This is where the visual representation of the image is built.
        /// </summary>
        /// <param name="sender">The canvas.</param>
        /// <param name="e">Event arguments.</param>
        private void Canvas_InitialRequested(object sender, EventArgs e)
        {
            if (BackgroundImage == null) return;
            // The helper is built through the dispatcher, and the method returns early when there
            // is no bitmap or canvas to draw on.
            BackgroundImageHelper helper = Dispatcher.Invoke(() => new BackgroundImageHelper(BackgroundImage, Canvas, GetTransformedImageBounds()));

            if (helper.Bitmap == null || helper.Canvas == null) return;

            // Brushes are installed before the background is built. Undo execution is permitted
            // only once the background exists.
            Dispatcher.Invoke(new Action<HideBrushes>(UseBrushes), new HideBrushes(Canvas, Settings));
            BuildBackgroundVisual(helper);
            UndoRedoManager.PermitExecutionFrom(this);
            Dispatcher.BeginInvoke(new Action(OnCompleted));
            // Zoom-to-fit is queued at ContextIdle, so it runs after the completion callback and
            // pending layout.
            Dispatcher.BeginInvoke(new Action(Canvas.ZoomAll), DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// Handles change requests from the canvas. Only AddBrushParameter is acted on; every other
        /// parameter is ignored.
        /// </summary>
        private void Canvas_ChangesRequested(object sender, ChangesRequested e)
        {
            switch (e.Parameter)
            {
                case AddBrushParameter parameter:
                    AddBrush(parameter);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A click on the view takes keyboard focus when the view does not have it yet.
        /// </summary>
        private void View_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (View == null || View.IsKeyboardFocused) return;
            FocusView();
        }

        #endregion

        #region Template Methods

        /// <summary>
        /// Unhooks handlers and drops references to every template part. It runs before a new
        /// template is applied, so handlers are not attached twice, and during Cleanup.
        /// </summary>
        private void ClearTemplateParts()
        {
            if (View != null)
            {
                View.PreviewMouseDown -= View_PreviewMouseDown;
                View = null;
            }

            if (Canvas != null)
            {
                Canvas.InitialRequested -= Canvas_InitialRequested;
                Canvas.ChangesRequested -= Canvas_ChangesRequested;
                Canvas = null;
            }

            if (Overlay != null)
            {
                Overlay.Children.Remove(SelectionMarquee.Path);
                Overlay = null;
            }

            if (PaintSurface != null)
            {
                PaintSurface.Children.Remove(SelectionMarquee.Path);
                PaintSurface = null;
            }
        }

        /// <summary>
        /// Fails with an exception when the part is missing or is not of type T.
        /// </summary>
        private T GetTemplatePart<T>(string partName) where T : class
        {
            if (GetTemplateChild(partName) is T part)
                return part;
            throw new NotImplementedException("Required template part not implemented.");
        }

        /// <summary>
        /// The old parts are cleared before the new ones are fetched. The canvas is set up with its
        /// handlers and zoom settings before the input manager is bound to the view and canvas.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ClearTemplateParts();

            View = GetTemplatePart<Grid>("PART_View");
            View.PreviewMouseDown += View_PreviewMouseDown;
            FocusView();

            Canvas = GetTemplatePart<Quaneren.Presentation.Core.Rendering.Canvas>("PART_Canvas");
            Canvas.Focus();

            Canvas.DebugIdentifier = this;
            Canvas.InitialRequested += Canvas_InitialRequested;
            Canvas.ChangesRequested += Canvas_ChangesRequested;
            Canvas.ZoomFactorConstant = ZoomFactor;
            Canvas.InvertZoomDirection = InvertZoomDirection;
            InputEventManager.Initialize(View, Canvas);

            Overlay = GetTemplatePart<System.Windows.Controls.Canvas>("PART_Overlay");
            // The selection marquee path is drawn on the overlay canvas.
            Overlay.Children.Add(SelectionMarquee.Path);

            PaintSurface = GetTemplatePart<System.Windows.Controls.Canvas>("PART_PaintSurface");
        }

        #endregion

        /// <summary>
        /// Exposes the base class's IsOutsideView check through the editor interface.
        /// </summary>
        bool IHidePerimeterEditor.IsOutsideView(System.Windows.Point point) => IsOutsideView(point);
    }
}
#endregion
